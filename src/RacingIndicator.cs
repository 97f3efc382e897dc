/*
 * Moves its car's UI indicator horizontally by replacing only the x of the anchored position and
 * keeping the current y.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GarnoNo;

public class RacingIndicator : RGMonoBehaviour
{
	public Car AttachedCar;

    public void SetAnchoredPosition(float x)
    {
        rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
    }
}
