/*
 * A variant of the offline earnings popup whose Init skips the double-collect button setup and
 * shows the count-up with plain ToString formatting. It still locks the collect button until the
 * count-up ends, then calls ShowRoutineFinished.
 */
using System.Collections;
using TMPro;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine.UI;

public class PopupIdleOfflineEarnings : PopupOfflineEarnings
{
    public override void Init(double rubyAmount)
    {
        rubyGained = rubyAmount;
        collectButton.interactable = false;

        StartCoroutine(ShowRoutine());
    }

    /// <summary>
    /// The base class's ShowRoutine is private, so this separate routine is the one started here.
    /// </summary>
    IEnumerator ShowRoutine() {
        var animTime = AnimTime;
        
        ulong startValue = 0;
        var endValue = rubyGained;

        var timer = 0.0f;
        while (timer <= animTime)
        {
            var t = timer / animTime;
            var result = Helper.Lerp(startValue, endValue, t);
            if (WillAbbrivate) {
                amountText.text = result.AbbrivateNum();
            } else {
                amountText.text = result.ToString();
            }

            timer += TimeManager.DeltaTime;
            yield return null;
        }

        // Writes the exact total after the loop, since the last t reached inside the loop is
        // usually below 1.
        if (WillAbbrivate) {
            amountText.text = endValue.AbbrivateNum();
        } else {
            amountText.text = endValue.ToString();
        }

        collectButton.interactable = true;
        
        ShowRoutineFinished();
    }
}
