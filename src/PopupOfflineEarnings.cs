/*
 * Base popup for offline earnings. Init stores the amount, locks the collect button and counts the
 * shown number up from 0 over AnimTime seconds, enabling collection when done. Taps raise
 * OnButtonTap or OnDoubleButtonTap for the owner, and a normal collect can scatter pooled ruby
 * pieces before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GarnoNo.Haptic;

public class PopupOfflineEarnings : PopupBase {
    [SerializeField] protected TextMeshProUGUI amountText;
    [SerializeField] protected Button collectButton;
    [SerializeField] protected Button collectDoubleButton;
    public double rubyGained {get; protected set;}

    public float AnimTime = 1.0f;
    
    public UnityAction OnButtonTap;
    public UnityAction OnKillPopup;
    public UnityAction<PopupBase> OnDoubleButtonTap;
    public bool collectDoubleEnabled = false;
    public bool WillSpawnRubies = false;
    public bool WillAbbrivate = false;

    public bool IsOnStart = false; 
    
    /// <summary>
    /// Virtual so subclasses can replace the setup and animation; the double button, when assigned,
    /// takes its interactability from collectDoubleEnabled as it is when Init runs.
    /// </summary>
    public virtual void Init(double rubyAmount)
    {
        rubyGained = rubyAmount;
        collectButton.interactable = false;
        if (collectDoubleButton != null) {
            collectDoubleButton.interactable = collectDoubleEnabled;
        }
        StartCoroutine(ShowRoutine());
    }

    IEnumerator ShowRoutine()
    {
        var animTime = AnimTime;
        
        double startValue = 0;
        var endValue = rubyGained;

        var timer = 0.0f;
        while (timer <= animTime) {
            var t = timer / animTime;
            var result = Helper.Lerp(startValue, endValue, t);

            if (WillAbbrivate) {
                amountText.text = result.AbbrivateNum();
            }
            else {
                // The "0" format rounds to a whole number with no decimals.
                amountText.text = result.ToString("0");
            }

            timer += TimeManager.DeltaTime;
            yield return null;
        }

        // Sets the exact final value, since the loop may stop with t just under 1.
        if (WillAbbrivate) {
            amountText.text = endValue.AbbrivateNum();
        } else {
            amountText.text = endValue.ToString("0");
        }
        collectButton.interactable = true;
        ShowRoutineFinished();
    }

    /// <summary>
    /// Notifies the owner before hiding the content and spawning rubies, then closes with 1 when
    /// rubies were spawned and 0 otherwise.
    /// </summary>
    public void OnCollectButtonTap()
    {
        RubyHapticManager.Haptic(HapticTypes.MediumImpact);
        if (OnButtonTap != null) OnButtonTap();
        if (WillSpawnRubies) {
            popupContent.SetActive(false);
            SpawnRubies();
        }
        Close(WillSpawnRubies ? 1 : 0);
    }

    public void OnCollectDoubleButtonTap()
    {
        if (OnDoubleButtonTap != null)
        {
            OnDoubleButtonTap(this);
        }
    }

    public void SpawnRubies() {
        // Integer Range excludes the upper bound, so 40 to 49 pieces spawn.
        var pieces = UnityEngine.Random.Range(40, 50);
        for (var i = 0; i < pieces; i++) {
            var rubyPiece = ObjectPooler.Instance.GetPooledObject<UIRubyPiece>();
            // Parented to the popup's parent, so the pieces sit outside the popup's own hierarchy.
            rubyPiece.transform.SetParent(transform.parent);
            rubyPiece.StartAnimation();
        }
    }

    /// <summary>
    /// Hook for subclasses, called once the count-up has finished.
    /// </summary>
    protected virtual void ShowRoutineFinished() { }


}
