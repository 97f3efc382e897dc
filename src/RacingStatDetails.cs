/*
 * Plain data record of a road index, a trigger count and an entry time.
 */
using UnityEngine;

public class RacingStatDetails
{
    public int RoadIndex;
    public int RoadTriggerCount;
    public float EnterTime;
}
