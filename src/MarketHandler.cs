/*
 * Builds the car market. InitializeUI creates one MarketCarItem per car record under the scroll
 * content, links each card to this handler and then scrolls to the VIP cars or to the selected
 * car. UpdateUI refreshes every card and the random-unlock button, and HandleScroll maps a car's
 * list position onto the horizontal ScrollRect. InitializeUI must run before the scroll methods,
 * which use marketButtons directly; UpdateUI returns early while the list is unbuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.UI.Extensions;

public class MarketHandler : MonoBehaviour
{
    [SerializeField] private Transform contentTransform;

	public UnityAction<int> OnSelectionChange;

	private List<MarketCarItem> marketButtons;

    [SerializeField] private MarketCarItem marketButtonTemplate;
    [SerializeField] private RubyBonusButton rubyBonusButton;
    [SerializeField] private MarketBuyButton unlockRandomButton;
    [SerializeField] private TextMeshProUGUI randomUnlockPriceText;
    [SerializeField] private TextMeshProUGUI randomText;
    private ScrollRect scrollRect;

    private void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    private void OnEnable()
    {
        // On the first enable the list may not exist yet; UpdateUI then stops after setting the
        // price state.
        UpdateUI();
    }

    public void InitializeUI()
    {
        randomUnlockPriceText.text = string.Format("{0}", GameManager.Instance.GameSettings.RandomUnlockPrice);
		marketButtons = new List<MarketCarItem> ();
        var allCars = CarUserDataManager.Instance.carDetails.List;
        int i = 0;
        var phase = 0f;
        // Each card's bob starts 0.1 further through the cycle, and MarketCarItem wraps the phase,
        // so the pattern repeats every ten cards.
        var phaseSep = 0.1f;

        foreach (var detail in allCars)
        {
            MarketCarItem marketItem = Instantiate(marketButtonTemplate);
            marketItem.transform.SetParent(contentTransform);
            marketItem.transform.localScale = Vector3.one;
            marketItem.Index = i++;
            marketItem.Handler = this;
            marketItem.RubyBonus = rubyBonusButton;
            marketButtons.Add(marketItem);
            marketItem.Setup(detail, phase);
            phase += phaseSep;
        }
        var numberOfRandomUnlockableItems = marketButtons.Count(o => o.IsEligibleForRandom);
        if (numberOfRandomUnlockableItems == 0)
        {
            unlockRandomButton.gameObject.SetActive(false);
        }
        if (CarUserDataManager.Instance.WillShowVIPMarket)
        {
            // This is a one-shot request: the flag is cleared as it is used, and the jump happens
            // without animation.
            CarUserDataManager.Instance.WillShowVIPMarket = false;
            ScrollToVIP(false);
        }
        else
        {
            // Without that request the market jumps straight to the selected car.
            StartCoroutine(HandleScroll(withAnim: false));
        }
    }

    public void ScrollToSelected()
    {
        StartCoroutine(HandleScroll());
    }

    public void ScrollToVIP(bool withAnim = true)
    {
        // Finds the first VIP car; HandleScroll matches the value it receives against car ids, not
        // list positions.
        var vipButton = marketButtons.First(p => p.itemDetail.UnlockType == CarUnlockType.VIP);
        int index = marketButtons.IndexOf(vipButton);
        StartCoroutine(HandleScroll(withAnim,index + 1));
    }

    private IEnumerator HandleScroll(bool withAnim = true, int scrollTo = -1)
    {
        int scrollIndex = 0;
        // A negative scrollTo means the currently selected car.
        if (scrollTo < 0)
        {
            scrollIndex = CarUserDataManager.Instance.SelectedCarId;
        }
        else
        {
            scrollIndex = scrollTo;
        }
        var button = marketButtons.Where(p => p.itemDetail.Id == scrollIndex).FirstOrDefault();
        var index = marketButtons.IndexOf(button);
        // Select gives the card UI focus; waiting for the end of the frame lets the layout settle
        // before the scroll position is set.
        button.GetComponent<Selectable>().Select();
        yield return new WaitForEndOfFrame();

        //index 1.5 ~ marketButton.Count - 2.5 の間で動く仕組みに
        float middlePointCarIndex = 1.5f;
        float minScroll = middlePointCarIndex;
        // InverseLerp clamps the result. With 10 cards the range is 1.5 to 7.5, so indexes 0 and 1
        // give 0, index 4 gives 2.5 / 6 ≈ 0.42 and index 9 gives 1.
        float maxScroll = marketButtons.Count - middlePointCarIndex - 1f;
        if (withAnim)
        {
            // Tweens from the current position over 0.5 s; iTween calls OnScrollUpdate by its
            // name, so that method must keep its name.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", scrollRect.horizontalNormalizedPosition,
                "to", Mathf.InverseLerp(minScroll, maxScroll, index),
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutSine,
                "onupdate", "OnScrollUpdate"));
        }
        else
        {
            scrollRect.horizontalNormalizedPosition = Mathf.InverseLerp(minScroll, maxScroll, index);
        }
        scrollRect.Rebuild(CanvasUpdate.LatePreRender);
    }

    private void OnScrollUpdate(float val)
    {
        scrollRect.horizontalNormalizedPosition = val;
    }

    public void UpdateUI()
    {
        // The random-unlock price state is set before the early return, so it is current even
        // before the cards exist.
        var canAfford = GameManager.Instance.CanAfford(GameManager.Instance.GameSettings.RandomUnlockPrice);
        if (unlockRandomButton != null)
        {
            unlockRandomButton.SetAffordState(canAfford);
        }

		if (marketButtons == null || gameObject == null || !gameObject.activeInHierarchy)
		{
            return;
		}
		var numberOfRandomUnlockableItems = marketButtons.Count(o => o.IsEligibleForRandom);
		// Hides the random-unlock button once no locked ruby car remains; nothing here shows it
		// again.
		if (numberOfRandomUnlockableItems == 0 && unlockRandomButton != null)
		{
			unlockRandomButton.gameObject.SetActive(false);
		}

        foreach (var marketButton in marketButtons)
        {
            if (marketButton != null)
            {
                marketButton.UpdateButton();
            }
        }
    }

    public void UnlockRandomPressed()
    {
        // Affordability is read from the button. The price is spent only if an eligible car was
        // picked, and that car is unlocked only if the spending succeeds. UnlockItem already
        // selects and scrolls, and the refresh and scroll after it also run when nothing was
        // unlocked.
        if (unlockRandomButton.CanAfford())
        {
            SoundManager.PlaySound(AudioTypes.UnlockCar);
            var lockedButtons = marketButtons.Where(o => o.IsEligibleForRandom);
            var randomButton = lockedButtons.GetRandom();
            if (randomButton != null)
            {
                if (GameManager.Instance.SpendCurrency(GameManager.Instance.GameSettings.RandomUnlockPrice))
                {
                    randomButton.UnlockItem();
                }
            }
            UpdateUI();
            ScrollToSelected();
        }
        else
        {
            rubyBonusButton.Shake();
            SoundManager.PlaySound(AudioTypes.Error);
        }
    }
}
