/*
 * Tracks whether a market item is affordable and shows it on the button background, at full alpha
 * when affordable and at 0.4 when not.
 */
using GarnoNo;
using System;
using UnityEngine;
using UnityEngine.UI;


public class MarketBuyButton : RGMonoBehaviour
{
    private bool canAffordToBuy;
    /// <summary>
    /// Forces the first SetAffordState call to apply even when it matches the default false, so the
    /// background is set at least once.
    /// </summary>
    private bool hasSetInitialState = false;

    [SerializeField]
    private Image buttonBackground;

    # region UNITY CALLBACK METHODS!

    private void Start()
    {
        hasSetInitialState = false;
    }

    # endregion

    # region CUSTOM METHODS!

    void HighlightButton()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(1f);
    }

    void NotEnoughCurrencyState()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(0.4f);
    }

    public void SetAffordState(bool canAfford)
    {
        // Later calls with an unchanged value return without touching the colour.
        if (canAffordToBuy == canAfford && hasSetInitialState)
        {
            return;
        }
        hasSetInitialState = true;
        canAffordToBuy = canAfford;
        if (canAffordToBuy)
        {
            HighlightButton();
        }
        else
        {
            NotEnoughCurrencyState();
        }
    }

    /// <summary>
    /// States whether this player can currently afford this product or not!
    /// </summary>
    /// <returns>true, if can afford, false otherwise</returns>
    public bool CanAfford()
    {
        // Reports the last value passed to SetAffordState, or false before any call.
        return canAffordToBuy;
    }

    #endregion
}
