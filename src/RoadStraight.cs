/*
 * A straight road that can carry a force, shown by arrows that Init hides and AddForce reveals.
 * Rubies are placed in a centred vertical column, and the high score line lands at a random height
 * along the road.
 */
using System.Collections.Generic;
using UnityEngine;


public class RoadStraight : RoadObject {

    [SerializeField] private GameObject arrows;
    [SerializeField] private List<SpriteRenderer> arrowSprites;
    public bool HasForce { get; set; }
    
    public float Force { get; set; }

    public override RoadTypes GetRoadType() {
        return RoadTypes.Straight;
    }

    public override void Init() {
        base.Init();
        HasForce = false;
        arrows.SetActive(false);
    }

    public void AddForce(float force = 0) {
        Force = force;
        HasForce = true;
        arrows.SetActive(true);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        line.transform.position = transform.position;
        // Random.Range with ints excludes 425, so the offset along the line's up axis is 0 to 4.24
        // in steps of 0.01.
        line.transform.position += line.transform.up.normalized*(UnityEngine.Random.Range(0, 425) / 100.0f);
    }

    public override void ShowRubies(int count)
    {
        float yOffset = 0.65f;
        float xPos = 0;

        // Centres the column at 0.45 + 1.75 = 2.2. For count 3 the span is 1.3, so bottom = 0.45 +
        // (350 − 130)/200 = 1.55, and rubies sit at 1.55, 2.2 and 2.85.
        var bottomPos = 0.45f + ((350f - (count-1)*yOffset*100f)/200f);

        for (int i = 0; i < count; i++) {
            float yPos = bottomPos + i*yOffset;
            SpawnRuby(new Vector3(xPos, yPos, 0));
        }
    }

    public override void ChangeSortLayer(string sortingLayer) {
        base.ChangeSortLayer(sortingLayer);
        foreach (var arrowSprite in arrowSprites) {
            arrowSprite.sortingLayerName = sortingLayer;
        }
    }
}
