/*
 * Base for a car's input source; Drive sets IsFlinging on each call.
 */
using UnityEngine;

public abstract class BaseControlInput : ScriptableObject {

    public bool IsFlinging;

    public abstract bool IsPlayer { get; }
    public abstract void Drive(Car car);

}
