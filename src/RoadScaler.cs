/*
 * A road that reports the Straight type but shows no rubies and no high score line.
 */
using UnityEngine;

public class RoadScaler : RoadObject
{
    public override RoadTypes GetRoadType()
    {
        return RoadTypes.Straight;
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        
    }

    public override void ShowRubies(int count)
    {
        
    }
}
