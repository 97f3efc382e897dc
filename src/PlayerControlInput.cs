/*
 * Player input: IsFlinging follows InputManager.ScreenTouching, refreshed on every Drive call.
 */
using UnityEngine;

using GarnoNo;

public class PlayerControlInput : BaseControlInput
{
    public override bool IsPlayer
    {
        get
        {
            return true;
        }
    }

    public override void Drive(Car car)
    {
        IsFlinging = InputManager.ScreenTouching;
    }
}
