/*
 * A pooled tire mark. The car colours it and sets its sorting layer; Fadeout fades the trail to
 * nothing over its own time and then returns it to the pool.
 */
using System.Collections;
using UnityEngine;
using GarnoNo;

public class WheelTrail : PoolableObject
{
    public void ChangeTrailColor(Color color)
    {
        trailRenderer.startColor = color;
        trailRenderer.endColor = color.ChangeAlpha(0);
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        trailRenderer.sortingLayerName = sortingLayer;
    }

    public void Fadeout()
    {
        StartCoroutine(FadeoutRoutine());
    }

    IEnumerator FadeoutRoutine()
    {
        Color startColor = trailRenderer.startColor;
        float fadeTime = trailRenderer.time;
        float timer = 0f;

        while (timer < fadeTime)
        {
            timer += TimeManager.DeltaTime;
            trailRenderer.startColor = startColor.ChangeAlpha(Mathf.Lerp(startColor.a, 0f, timer / fadeTime));
            yield return null;
        }

        Deactivate();
    }

    public override void Init()
    {
        trailRenderer.Clear();
    }

    public override void CleanUp()
    {
    }
}
