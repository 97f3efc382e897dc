/*
 * Defines the finish-line road piece. It never shows a high-score line or rubies, and it plays the
 * game-end sound and confetti when RacingManager calls it for the player. Its finish-line sprite
 * follows the road's sorting layer.
 */
using UnityEngine;

public class RoadFinish : RoadObject
{
    [SerializeField] private ParticleSystem confetti;
    [SerializeField] private SpriteRenderer finishLine;

    public override RoadTypes GetRoadType()
    {
        return RoadTypes.Finish;
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
    }

    public override void ShowRubies(int count)
    {
    }

    public void PlayConfetti()
    {
        SoundManager.PlaySound(AudioTypes.GameEnd);
        confetti.Play();
    }

    public override void ChangeSortLayer(string sortingLayer)
    {
        base.ChangeSortLayer(sortingLayer);
        // The finish-line sprite is moved to the same sorting layer so that it draws with the
        // road.
        finishLine.sortingLayerName = sortingLayer;
    }
}
