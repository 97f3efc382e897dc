/*
 * Shows the ruby bonus amount and, on tap, plays a rewarded video if one is ready. MoPub handlers
 * are subscribed just before the ad and removed on failure, on close or when the object is
 * disabled. The reward event only sets a flag; the currency animation, sound and OnRewardCollected
 * run when the ad closes with that flag set.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class RubyBonusButton : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI bonusAmountText;

    private void Start()
    {
        bonusAmountText.text = GameManager.Instance.GameSettings.BonusRubyButtonIncrease.ToString();
    }

    public UnityAction OnRewardCollected;
    bool isRewarded = false;

    public void OnTap()
    {
        // Nothing happens when no ad is ready, so no handlers are left subscribed.
        if (AdsManager.Instance.CanShowRewarded())
        {
            AddEventsHandler();
            AdsManager.Instance.ShowRewarded();
        }
    }

    public void RubyBonusScaleOut()
    {
        // After shrinking to zero the object is deactivated, which also triggers OnDisable.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInBack, "oncomplete", "OnHideAnimationComplete"));
    }

    public void RubyBonusScaleIn()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
    }

    private void OnHideAnimationComplete()
    {
        gameObject.SetActive(false);
    }

    private bool isEventsAdded = false;

    public void AddEventsHandler()
    {
        // Repeated taps cannot subscribe twice, which would grant the reward more than once per
        // close.
        if (isEventsAdded) return;
        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void Shake()
    {
        if (gameObject.activeInHierarchy)
        {
            iTween.ShakeRotation(gameObject, iTween.Hash("z", 10f, "time", 0.3f, "easetype", iTween.EaseType.linear));
        }
    }

    public void RemoveEvents()
    {
        if (!isEventsAdded) return;
        isEventsAdded = false;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }

    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // Granting waits for the close event.
        isRewarded = true;
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        if (isRewarded)
        {
            // Cleared first so a later close without a reward grants nothing.
            isRewarded = false;
            // The sound and callback still run when there is no currency panel.
            if (GameManager.Instance.CurrencyPanel != null)
            {
                GameManager.Instance.CurrencyPanel.AddValueWithAnimation(transform, GameManager.Instance.GameSettings.BonusRubyButtonIncrease, true);
            }
            SoundManager.PlaySound(AudioTypes.RubyBonus);
            OnRewardCollected?.Invoke();
        }
        RemoveEvents();
    }

    private void OnDisable()
    {
        // Disabling the button mid-ad drops the handlers, so a reward arriving afterwards is not
        // granted.
        RemoveEvents();
    }
}
