/*
 * A half-turn road that mirrors itself by negating x scale. The flip decides whether it reports a
 * left or right turn. Rubies follow an arc of the same 4.575 radius that GetBaseRadius returns. An
 * index text is kept upright and faded in or out.
 */
using System;
using GarnoNo;
using UnityEngine;


public class RoadTurn : RoadObject {
    [ReadOnly]
    [SerializeField]
    protected bool isFlipped;
    
    [SerializeField] private PointIndexText RoadIndexText;
    public override void CleanUp() {
        RoadIndexText.Reset();
        base.CleanUp();
    }

    public override RoadTypes GetRoadType() {
        return isFlipped ? RoadTypes.LeftHalfTurn : RoadTypes.RightHalfTurn;
    }

    public void SetFlip(bool isFlipped) {
        this.isFlipped = isFlipped;
        var localScale = transform.localScale;
        // The absolute values make repeated calls idempotent, so the mirror depends only on the
        // argument, not on the previous state.
        localScale.x = Mathf.Abs(localScale.x);
        localScale.y = Mathf.Abs(localScale.y);
        localScale.z = Mathf.Abs(localScale.z);
        transform.localScale = new Vector3(isFlipped ? -localScale.x : localScale.x, localScale.y, localScale.z);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        line.transform.position = transform.position;
        line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, 35* (transform.localScale.x < 0 ? 1 : -1));
    }

    public override void ShowRubies(int count)
    {
        float angleDifference = 10.0f;
        var radius = 4.575f;
        // Both bounds are floats, so the range is inclusive. The floor of 5 only matters when
        // count is 1. For count 3 the start is 20 to 80, say 40, which gives angles 40, 30 and 20.
        var startAngle = Mathf.Max(UnityEngine.Random.Range((count - 1) * angleDifference, 80), 5);
        for (int i = 0; i < count; i++) {
            // Points lie on a circle of radius 4.575 centred at local (4.575, 0). Angle 90 gives
            // the origin and angle 0 gives (4.575, 4.575); 30 gives about (2.29, 3.96).
            var posX = radius - radius * Mathf.Sin(Mathf.Deg2Rad * startAngle);
            var posY = radius * Mathf.Cos(Mathf.Deg2Rad * startAngle);
            SpawnRuby(new Vector3(posX, posY, 0));
            startAngle += -angleDifference;
        }
    }


    public override void SetPointIndex(int index, Color textColor) {
        RoadIndexText.Index = index;
        // Rotation is reset so the text stays upright, and it copies the road's scale. Its colour
        // is shown at 0.3 alpha.
        RoadIndexText.transform.rotation = Quaternion.identity;
        RoadIndexText.transform.localScale = transform.localScale;
        RoadIndexText.SetColor(textColor.ChangeAlpha(0.3f));
    }

    public override void ShowIndexPoint() {
        RoadIndexText.SetColor(RoadIndexText.GetColor().ChangeAlpha(0.3f));
    }

    public override void HideIndexPoint() {
        // Hiding zeroes only alpha, so ShowIndexPoint can bring the same colour back at 0.3.
        RoadIndexText.SetColor(RoadIndexText.GetColor().ChangeAlpha(0));
    }

    public override float GetBaseRadius() {
        return 4.575f;
    }

    public override void ChangeSortLayer(string sortingLayer) {
        base.ChangeSortLayer(sortingLayer);
        RoadIndexText.ChangeSortingLayer(sortingLayer);
    }
}
