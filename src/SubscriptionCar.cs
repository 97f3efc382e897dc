/*
 * Bobs a car image up and down forever. A looping timer advances each frame by
 * TimeManager.DeltaTime and wraps at the configured animation time. The normalized time goes
 * through the settings curve, whose output places the image between its starting anchored position
 * and a point MaxCarAnimationHeight above it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;

public class SubscriptionCar : MonoBehaviour
{
    [SerializeField] float phasing;
    [SerializeField] Image carImage = null;

    void Start()
    {
        StartCoroutine(HandleAnimation(phasing));
    }

    IEnumerator HandleAnimation(float phasing = 0)
    {
        // Wraps the phase into [0, 1), so for example 1.25 becomes 0.25 and the loop starts a
        // quarter of the way through. This lets several cars bob out of step.
        phasing = Mathf.Repeat(phasing, 1);

        var animationTime = GameManager.Instance.GameSettings.CarMarketAnimationTime;
        var timer = Mathf.Lerp(0, animationTime, phasing);
        var curve = GameManager.Instance.GameSettings.CarMarketAnimation;

        var rt = carImage.GetComponent<RectTransform>();
        
        // Both ends are captured once from the position at start, so later layout moves are not
        // followed.
        var maxAnimPos = rt.anchoredPosition + Vector2.up * GameManager.Instance.GameSettings.MaxCarAnimationHeight;
        var minAnimPos = rt.anchoredPosition;

        while (true)
        {
            timer += TimeManager.DeltaTime;
            timer = Mathf.Repeat(timer, animationTime);

            float tCurve = timer / animationTime;
            float tPos = curve.Evaluate(tCurve);

            rt.anchoredPosition = Vector2.Lerp(minAnimPos, maxAnimPos, tPos);

            yield return null;
        }
    }
}
