/*
 * Drives one car card in the car market. Setup stores the car's CarSetup, shows the matching car
 * renderer and aura, draws the unlock controls through UpdateButton and starts an endless bobbing
 * coroutine. The ruby, rewarded-video and social-link unlock paths all end in UnlockItem, which
 * marks the car unlocked and then goes through SelectButtonPressed, so the owning MarketHandler
 * redraws every card, scrolls to the car and the player car is rebuilt. Rewarded-video handlers
 * are subscribed only while a video is pending, guarded by isEventsAdded, and removed again on
 * close, failure or OnDisable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using GarnoNo;
using GarnoNo.Popup;
using GarnoNo.Haptic;

public class MarketCarItem : RGMonoBehaviour
{
	[SerializeField] private Sprite belvotecInstagram;
	[SerializeField] private Sprite rubyInstagram;
	[SerializeField] private Image carImage;
	[SerializeField] private Image carShadow;
	[SerializeField] private Image instagramButtonBg;
	[SerializeField] private Image selectButtonImage;
	[SerializeField] private Image neonCarImage;
	[SerializeField] private SpriteRenderer rainbowCarImage;
	[SerializeField] private TextMeshProUGUI priceText;
	[SerializeField] private TextMeshProUGUI videoText;
	[SerializeField] private GameObject instagramButton;
	[SerializeField] private GameObject videoButton;
	[SerializeField] private GameObject dailyButton;
	[SerializeField] private GameObject selectButton;
	[SerializeField] private GameObject selectedIcon;
	[SerializeField] private GameObject vipButton;
	[SerializeField] private GameObject vipSelectButton;
	[SerializeField] private GameObject vipWaitButton;
	[SerializeField] private MarketBuyButton buyButton;
    [HideInInspector] public RubyBonusButton RubyBonus;

    /// <summary>
    /// Position of this card in MarketHandler's list, assigned in creation order by InitializeUI
    /// and handed back through OnTapEvent.
    /// </summary>
    public int Index;
	public UnityAction<int> OnTapEvent;

	[HideInInspector] public CarSetup itemDetail;
	[HideInInspector] public MarketHandler Handler;

    [SerializeField] private ParticleSystem lightningAura;
    [SerializeField] private ParticleSystem pinkAura;
    [SerializeField] private ParticleSystem retroAura;
    [SerializeField] private ParticleSystem neonAura;
    [SerializeField] private TextMeshProUGUI timeLeftText;

    /// <summary>
    /// Prevents the rewarded-video handlers from being added twice, which would run each callback
    /// twice and credit one reward twice; AddEventsHandler and RemoveEvents both check it.
    /// </summary>
    private bool isEventsAdded = false;

	/// <summary>
	/// Must run before UpdateButton or HandleAnimation is used, since both read itemDetail; phasing
	/// offsets where this card starts its bob cycle.
	/// </summary>
	public void Setup(CarSetup setup, float phasing)
	{
		itemDetail = setup;
        UpdateButton();
        StartCoroutine(HandleAnimation(phasing));
        // All four auras are switched off first, so the card ends up with at most the one aura
        // that matches the new type.
        lightningAura.gameObject.SetActive(false);
        pinkAura.gameObject.SetActive(false);
        retroAura.gameObject.SetActive(false);
        neonAura.gameObject.SetActive(false);
        // Rainbow and neon cars use their own renderers instead of carImage; every other type
        // shows carImage.
        carImage.gameObject.SetActive(itemDetail.Type != CarTypes.RainbowCar && itemDetail.Type != CarTypes.NeonCar);
        rainbowCarImage.gameObject.SetActive(itemDetail.Type == CarTypes.RainbowCar);
        neonCarImage.gameObject.SetActive(itemDetail.Type == CarTypes.NeonCar);
        switch (itemDetail.Type)
        {
            case CarTypes.LightningCar:
                lightningAura.gameObject.SetActive(true);
                break;
            case CarTypes.PinkCar:
                pinkAura.gameObject.SetActive(true);
                break;
            case CarTypes.RetroCar:
                retroAura.gameObject.SetActive(true);
                break;
            case CarTypes.NeonCar:
                neonAura.gameObject.SetActive(true);
                break;
        }
    }

	/// <summary>
	/// Candidates for MarketHandler's random unlock: locked cars that are bought with rubies. When
	/// no card qualifies, MarketHandler hides its random-unlock button.
	/// </summary>
	public bool IsEligibleForRandom{
		get{
			return itemDetail.UnlockType == CarUnlockType.WithRubies && !itemDetail.IsUnlocked;
		}
	}

	/// <summary>
	/// Every control is hidden first and then at most one action control is shown for the current
	/// state, so this can be called repeatedly; MarketHandler.UpdateUI does so for all cards.
	/// </summary>
	public void UpdateButton()
	{
		carImage.sprite = itemDetail.Image;
        carShadow.sprite = itemDetail.Image;
        instagramButton.SetActive(false);
		videoButton.SetActive(false);
		dailyButton.SetActive(false);
		buyButton.gameObject.SetActive(false);
		selectButton.SetActive(false);
		selectedIcon.SetActive(false);
		vipButton.SetActive(false);
        vipSelectButton.SetActive(false);
        vipWaitButton.SetActive(false);
        // An unlocked car shows the selected icon if it is the current car, otherwise a select
        // button, with the VIP variant for VIP cars.
        if (itemDetail.IsUnlocked)
		{
			carImage.color = Color.white;
			if (CarUserDataManager.Instance.SelectedCarId == itemDetail.Id)
			{
				selectedIcon.SetActive(true);
			}
            else if (itemDetail.UnlockType == CarUnlockType.VIP)
            {
                vipSelectButton.SetActive(true);
            }
            else
			{
				selectButton.SetActive(true);
			}
		}
		else
		{
			// Locked cars are drawn as a black silhouette unless a case below turns them white.
			carImage.color = Color.black;
			switch (itemDetail.UnlockType)
			{
				case CarUnlockType.VideoWatch:
					videoButton.SetActive(true);
					// Shows how many videos remain: ValueToUnlock 3 with AccumulatedValue 1 gives
					// x 2.
					videoText.text = string.Format("x {0}", itemDetail.ValueToUnlock - itemDetail.AccumulatedValue);
					break;
				case CarUnlockType.WithRubies:
					buyButton.gameObject.SetActive(true);
					var canAfford = GameManager.Instance.CanAfford(itemDetail.ValueToUnlock);
					buyButton.SetAffordState(canAfford);
					priceText.text = string.Format("x {0}", itemDetail.ValueToUnlock);
					break;
				case CarUnlockType.DailyReward:
                    // Only the car that the next claim unlocks is shown in colour. With
                    // ValueToUnlock 5, 3 claimed leaves 2 (black) and 4 claimed leaves 1 (white).
                    // HandleAnimation uses the same test.
                    if (itemDetail.ValueToUnlock - DailyRewardsManager.Instance.ClaimedCars > 1)
                    {
                        carImage.color = Color.black;
                    }
                    else
                    {
                        carImage.color = Color.white;
                    }
					dailyButton.SetActive(true);
					break;
				case CarUnlockType.LikeSocial:
					// The key chooses between the two serialized backgrounds;
					// InstagramButtonPressed branches on the same key.
					instagramButtonBg.sprite = itemDetail.Key == "CarInstagramRuby" ? rubyInstagram : belvotecInstagram;
					instagramButton.SetActive(true);
					break;
				case CarUnlockType.VIP:
					carImage.color = Color.white;
                    // With an active subscription the card shows a waiting state with the weeks
                    // left; otherwise it offers the VIP purchase button.
                    if (PurchaseManager.Instance.IsSubActive)
                    {
                        vipWaitButton.SetActive(true);
                        if (itemDetail.Type == CarTypes.NeonCar)
                        {
                            // Weeks left are rounded up and never drop below 1.
                            // TotalSubscriptionTime 3 gives ceil(12 / 7) = 2 weeks, 10 gives
                            // ceil(5 / 7) = 1, and 20 gives ceil(-5 / 7) = 0, which is raised to
                            // 1.
                            var week = Mathf.CeilToInt((15 - PurchaseManager.Instance.TotalSubscriptionTime) / 7f);
                            week = Mathf.Max(week, 1);
                            timeLeftText.text = string.Format("{0} {1}", week, week == 1 ? "week" : "weeks");
                        }
                        if(itemDetail.Type == CarTypes.RainbowCar)
                        {
                            // The same calculation against 29: TotalSubscriptionTime 3 gives
                            // ceil(26 / 7) = 4 weeks.
                            var week = Mathf.CeilToInt((29 - PurchaseManager.Instance.TotalSubscriptionTime) / 7f);
                            week = Mathf.Max(week, 1);
                            timeLeftText.text = string.Format("{0} {1}", week, week == 1 ? "week" : "weeks");
                        }
                    }
                    else
                    {
                        vipButton.SetActive(true);
                    }
					break;
			}
		}
    }

	public void OnTap()
	{
        // Gives light haptic feedback on every tap; the listener, if any, then receives this
        // card's Index.
        RubyHapticManager.Haptic(HapticTypes.LightImpact);
		if (OnTapEvent != null)
		{
			OnTapEvent(Index);
		}
	}

	public void ChangeState(MarketItemState state)
	{
	}

	/// <summary>
	/// Loops for as long as the object stays active. Phasing wraps into 0..1 and sets the starting
	/// point of the cycle: phasing 1.2 becomes 0.2, and with an animation time of 2 s the timer
	/// starts at 0.4 s.
	/// </summary>
	public IEnumerator HandleAnimation(float phasing = 0)
	{
        phasing = Mathf.Repeat(phasing, 1f);
        float animationTime = GameManager.Instance.GameSettings.CarMarketAnimationTime;
        float timer = Mathf.Lerp(0, animationTime, phasing);
        AnimationCurve curve = GameManager.Instance.GameSettings.CarMarketAnimation;
        RectTransform rt = itemDetail.Type == CarTypes.RainbowCar ? rainbowCarImage.GetComponent<RectTransform>() : itemDetail.Type == CarTypes.NeonCar ? neonCarImage.GetComponent<RectTransform>() : carImage.GetComponent<RectTransform>();
		// The bob range is measured from the position at coroutine start, moving between that rest
		// point and MaxCarAnimationHeight above it.
		Vector2 maxAnimPos = rt.anchoredPosition + Vector2.up * GameManager.Instance.GameSettings.MaxCarAnimationHeight;
		Vector2 minAnimPos = rt.anchoredPosition;

        while (true)
        {
            timer += TimeManager.DeltaTime;
            // The timer keeps advancing and wrapping even while the card is held still, so the
            // card keeps its phase when it resumes.
            timer = Mathf.Repeat(timer, animationTime);
            // Holds the card still if it is a locked non-VIP car, or a daily-reward car with more
            // than one claim left, matching the silhouettes drawn by UpdateButton; VIP cars always
            // bob.
            if (itemDetail.UnlockType != CarUnlockType.VIP &&
                ((!itemDetail.IsUnlocked && itemDetail.UnlockType != CarUnlockType.DailyReward) ||
                (itemDetail.UnlockType == CarUnlockType.DailyReward && (itemDetail.ValueToUnlock - DailyRewardsManager.Instance.ClaimedCars > 1))))
            {
                yield return null;
                continue;
            }

            var tCurve = timer / animationTime;
            var tPos = curve.Evaluate(tCurve);
            rt.anchoredPosition = Vector2.Lerp(minAnimPos, maxAnimPos, tPos);
            yield return null;
        }
	}

    /// <summary>
    /// Does nothing without a Handler. UpdateUI runs after the id is stored so every card redraws,
    /// which switches this card's selectedIcon on before its Animator gets the Selected trigger.
    /// </summary>
    public void SelectButtonPressed()
    {
        if (Handler == null)
        {
            return;
        }

        CarUserDataManager.Instance.SelectedCarId = itemDetail.Id;
        Handler.UpdateUI(); //マーケット上のボタンを更新
        Handler.ScrollToSelected(); //マーケットを選択された車を表示させるように移動
        CarFactory.Instance.UpdatePlayerCar();
		selectedIcon.GetComponent<Animator>().SetTrigger("Selected");
    }

    /// <summary>
    /// Opens one of two profiles through the app's URL scheme, chosen by the same key as the button
    /// background, then grants the car 0.2 s later.
    /// </summary>
    public void InstagramButtonPressed()
    {
		if (itemDetail.Key == "CarInstagramRuby")
		{
			Application.OpenURL("instagram://user?username=exampledeveloper");
		}
		else
		{
			Application.OpenURL("instagram://user?username=examplepublisher");
		}
        // Invoke looks the method up by its name, so renaming UnlockItem breaks this call without
        // a compile error.
        Invoke("UnlockItem", 0.2f);
    }

    public void VideoButtonPressed()
    {
		// Handlers are added only when an ad can be shown, and before ShowRewarded, so the ad's
		// callbacks reach this card.
		if(AdsManager.Instance.CanShowRewarded()){
        	AddEventsHandler();
			AdsManager.Instance.ShowRewarded();
		}
    }

	public void AddEventsHandler()
    {
        if (isEventsAdded)
        {
            return;
        }
        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void RemoveEvents()
    {
        if (!isEventsAdded)
        {
            return;
        }
        isEventsAdded = false;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }

    /// <summary>
    /// The handlers stay subscribed after a reward until the close or failure event removes them.
    /// Each reward adds one view: with ValueToUnlock 3, the first two rewards only refresh the
    /// count and the third unlocks the car.
    /// </summary>
    void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        itemDetail.AccumulatedValue++;
        if (itemDetail.AccumulatedValue >= itemDetail.ValueToUnlock)
        {
            UnlockItem();
        }
        else
        {
            UpdateButton();
        }
    }

    void OnRewardedVideoClosedEvent(string adUnitId)
    {
        RemoveEvents();
    }

    public void BuyButtonPressed()
    {
        // SpendCurrency is attempted only after CanAfford passes, and the car unlocks only if both
        // succeed; a failed purchase plays the error sound and shakes the ruby bonus button, if
        // one was assigned.
        if (GameManager.Instance.CanAfford(itemDetail.ValueToUnlock) && GameManager.Instance.SpendCurrency(itemDetail.ValueToUnlock))
        {
            UnlockItem();
			Handler.ScrollToSelected();
        }
        else if (RubyBonus != null)
        {
            SoundManager.PlaySound(AudioTypes.Error);
            RubyBonus.Shake();
		}
    }

	public void VIPButtonPressed()
	{
        // The callback redraws all cards only if a subscription is active afterwards, which moves
        // VIP cars into their waiting or select state.
        GameManager.Instance.OpenVIPPurchaseMenu((o) => {
            if (PurchaseManager.Instance.IsSubActive)
            {
                SoundManager.PlaySound(AudioTypes.UnlockCar);
                Handler.UpdateUI();
            }
        });
	}

    /// <summary>
    /// Marks the car unlocked and selects it through SelectButtonPressed, which needs a Handler to
    /// redraw and scroll the market.
    /// </summary>
    public void UnlockItem()
    {
        itemDetail.IsUnlocked = true;
        SoundManager.PlaySound(AudioTypes.UnlockCar);
        SelectButtonPressed();
    }

    public void OnDisable()
    {
        // Removes the ad handlers so a disabled card is not credited with rewards.
        RemoveEvents();
    }
}
