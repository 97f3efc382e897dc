/// <summary>
/// Track piece kinds, from RightHalfTurn at zero to Finish at eight.
/// </summary>
public enum RoadTypes
{
    RightHalfTurn,
    LeftHalfTurn,
    Straight,
    RightFullTurn,
    LeftFullTurn,
    LeftBackTurn,
    RightBackTurn,
    ScalerRoad,
    Finish
}
