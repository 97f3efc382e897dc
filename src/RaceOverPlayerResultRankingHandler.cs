/*
 * A pooled ranking row for the player's car. It shows the rank, name and rewards, and offers a
 * double-reward button backed by a rewarded ad. Pressing the button subscribes once to the MoPub
 * rewarded-video events; a close or failure removes those subscriptions. A received reward calls
 * OnRewardedBonus with the button's transform and shrinks the button away. Initialize restores the
 * button because a pooled row may have been used before.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using GarnoNo;

public class RaceOverPlayerResultRankingHandler : PoolableObject
{
    [SerializeField]
    private Image crown;
    [SerializeField]
    private MenuCarAnimationHandler carImage;
    [SerializeField]
    private TextMeshProUGUI rankText;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI expRewardText;
    [SerializeField]
    private TextMeshProUGUI rubyRewardText;
    [SerializeField]
    private Button rewardedButton;
    public Transform rubyPosition;

    public ParticleSystem expParticle;

    public UnityAction<Transform> OnRewardedBonus;

    bool isEventsAdded = false;

    #region Initialization
    public void Initialize(CarSetup details, int rank, string driverName, int expAmount, int rubyAmount)
    {
        // Stops any shrink tween left over from a previous use and restores the button, since
        // pooled rows keep their old state.
        iTween.StopByName(rewardedButton.gameObject, "RewardedScale");
        rewardedButton.interactable = true;
        rewardedButton.transform.localScale = Vector3.one;

        crown.gameObject.SetActive(rank == 0);

        float startOffset = 0.1F;
        // Each lower rank starts its car animation 0.1 later; for example, rank 3 gets an offset
        // of 0.3.
        carImage.Setup(details, startOffset * rank);
        // Rank is zero-based, so 1 is added before it is turned into ordinal text.
        rankText.text = (rank + 1).GetOrderText();
        nameText.text = driverName;
        expRewardText.text = string.Format("+{0} xp", expAmount);
        rubyRewardText.text = string.Format("+{0}", rubyAmount);
    }

    public void PopIn(float time, float delay)
    {
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
    }
    #endregion

    #region Button Interactions

    public void OnDoubleRewardPressed()
    {
        if (AdsManager.Instance.CanShowRewarded())
        {
            AddEventsHandler();
            AdsManager.Instance.ShowRewarded();
        }
    }
    #endregion

    public override void Init() { }
    public override void CleanUp() { }

    public void ExpParticleAtExpText() {
        expParticle.transform.position = expRewardText.transform.position;
        expParticle.Play();
    }

    public void ExpParticleAtRewardButton() {
        expParticle.transform.position = rewardedButton.transform.position;
        expParticle.Play();
    }

    #region Event Handling

    public void AddEventsHandler()
    {
        // Keeps repeated presses from adding the handlers twice, which would otherwise deliver the
        // reward callback more than once per ad.
        if (isEventsAdded)
            return;

        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void RemoveEvents()
    {
        if (!isEventsAdded)
            return;

        isEventsAdded = false;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        RemoveEvents();
    }

    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }

    /// <summary>
    /// Does not unsubscribe itself; that happens when the closed event arrives. The button is
    /// disabled whether or not a bonus callback is set.
    /// </summary>
    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        if (OnRewardedBonus != null)
        {
            OnRewardedBonus(rewardedButton.transform);
            ExpParticleAtRewardButton();
        }

        rewardedButton.interactable = false;
        // The tween is named "RewardedScale" so that Initialize can stop it when the row is
        // reused.
        iTween.ScaleTo(rewardedButton.gameObject, iTween.Hash("name", "RewardedScale", "scale", Vector3.zero, "time", 0.2F, "easetype", iTween.EaseType.easeInBack));
    }
    #endregion

}
