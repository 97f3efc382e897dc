using UnityEngine;

/// <summary>
/// Holds a PointIndexText reference and an IsSortChanger flag, which defaults to false.
/// </summary>
public class PointCollider : MonoBehaviour
{
    public PointIndexText PointIndex;
    public bool IsSortChanger = false;
}
