/*
 * A car shown in a menu row: the UI Image takes the car's sprite and bobs up and down along the
 * market's animation curve, started at a phase offset so rows do not move together.
 */
using UnityEngine;
using GarnoNo;

public class MenuCarAnimationHandler : RGMonoBehaviour
{
    private bool isAnimating;
    private float timer;
    private Vector2 minAnimPos;

    public void Setup(CarSetup details, float startOffset)
    {
        image.sprite = details.Image;

        if (!isAnimating)
        {
            minAnimPos = rectTransform.anchoredPosition;
            isAnimating = true;
        }

        float animationTime = GameManager.Instance.GameSettings.CarMarketAnimationTime;
        timer = Mathf.Lerp(0, animationTime, Mathf.Repeat(startOffset, 1f));
    }

    private void Update()
    {
        if (!isAnimating)
        {
            return;
        }

        GameSettings settings = GameManager.Instance.GameSettings;
        float animationTime = settings.CarMarketAnimationTime;
        timer = Mathf.Repeat(timer + TimeManager.DeltaTime, animationTime);

        Vector2 maxAnimPos = minAnimPos + Vector2.up * settings.MaxCarAnimationHeight;
        float tPos = settings.CarMarketAnimation.Evaluate(timer / animationTime);
        rectTransform.anchoredPosition = Vector2.Lerp(minAnimPos, maxAnimPos, tPos);
    }
}
