/*
 * Pooled floating label that counts a drift value while following a position passed in on each
 * step, then fades out and returns to the pool. Init starts the count from zero. EndDrifting stops
 * counting and tweens the text alpha to zero before deactivating, and CleanUp restores full alpha
 * for reuse.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class DriftingPoint : PoolableObject
{
    [SerializeField] private TextMeshPro text;
    
    private bool isCounting;
    private float driftingValue;
    [SerializeField] private float increaseValue = 1f;
    
    public override void CleanUp()
    {
        isCounting = false;
        OnAlphaChange(1f);
    }

    public override void Init()
    {
        driftingValue = 0;
        isCounting = true;
    }

    public void Step(Vector3 position)
    {
        if (isCounting)
        {
            // The value and text update only every fifth frame, adding just that frame's delta
            // times 60 times increaseValue. At 60 fps with increaseValue 1, the count rises by
            // about 12 per second.
            if (Time.frameCount % 5 == 0)
            {
                driftingValue += Time.deltaTime * increaseValue * 60f;
                text.SetText(string.Format("{0:F1}", driftingValue));
            }
            
            transform.position = position;
        }
    }

    public void EndDrifting()
    {
        isCounting = false;
        
        // Stops any earlier fade before a new one starts from the current alpha.
        iTween.Stop(gameObject);
        var ht = iTween.Hash("from", text.color.a, "to", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeInSine, "onupdate", nameof(OnAlphaChange), "oncomplete", nameof(OnAnimationCompleted));
        iTween.ValueTo(gameObject, ht);
    }

    private void OnAlphaChange(float alpha)
    {
        text.color = text.color.ChangeAlpha(alpha);
    }

    private void OnAnimationCompleted()
    {
        Deactivate();
    }
}
