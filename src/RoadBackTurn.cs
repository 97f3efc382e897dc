/*
 * Defines a back-turn (U-turn) road piece. Its flip state picks the right or left type, it never
 * shows rubies, and it exposes a hand-placed perfect point. When its sort layer changes it also
 * rotates its enter and exit pieces, and it places the high-score line on an arc around its pivot.
 */
using UnityEngine;

public class RoadBackTurn : RoadTurn
{
    [SerializeField] Transform EnterRoad;
    [SerializeField] Transform ExitRoad;
    [SerializeField] Transform PerfectPoint; // Apex point should be adjusted for each road

    public override RoadTypes GetRoadType()
    {
        return isFlipped ? RoadTypes.RightBackTurn : RoadTypes.LeftBackTurn;
    }

    public override float GetBaseRadius()
    {
        // A fixed radius that replaces the base turn's value.
        return 3.305f;
    }

    public override void ShowRubies(int count)
    {
        return;
    }

    public override Transform GetPerfectPoint()
    {
        return PerfectPoint;
    }


    public override void ChangeSortLayer(string sortingLayer)
    {
        // On the "OverRoad" layer the enter and exit pieces turn to 270 and 90 degrees; any other
        // layer name resets both to 0. The object's physics layer is then looked up by the same
        // name.
        if (sortingLayer == "OverRoad")
        {
            EnterRoad.localRotation = Quaternion.Euler(0, 0, 270);
            ExitRoad.localRotation = Quaternion.Euler(0, 0, 90);
        }
        else
        {
            EnterRoad.localRotation = Quaternion.Euler(0, 0, 0);
            ExitRoad.localRotation = Quaternion.Euler(0, 0, 0);
        }

        gameObject.layer = LayerMask.NameToLayer(sortingLayer);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        // The line is first placed 4.25 × 1.278 ≈ 5.43 units along the road's up axis, then swung
        // 150 degrees around the pivot: positive for a mirrored road (negative x scale), negative
        // otherwise.
        line.transform.position = transform.position + transform.up * 4.25f * 1.278f;
        line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, 150 * (transform.localScale.x < 0 ? 1 : -1));
    }
}
