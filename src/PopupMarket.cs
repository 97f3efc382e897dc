/*
 * Tracks how many gem bonuses the shop popup has paid out and hides the bonus button once ten have
 * been collected within one reset window. The count and the window start are kept in PlayerPrefs
 * and cached after the first read. Init first clears an expired window, then sets the button's
 * visibility and subscribes two handlers to its collected event. CloseButtonPressed must run so
 * that both handlers are removed again.
 */
using GarnoNo;
using GarnoNo.Popup;
using System;
using UnityEngine;
using TMPro;

public class PopupMarket : PopupBase
{
    [SerializeField]
    private MarketHandler marketHandler;
    [SerializeField]
    private RubyBonusButton rubyBonusButton;

    #region Market Timer and Times Awarded

    bool isTimestampLoaded = false;
    DateTime _timestamp;
    /// <summary>
    /// Loads lazily from PlayerPrefs. With no stored value the default is the current time, so the
    /// first read starts a fresh window. The setter writes through to PlayerPrefs.
    /// </summary>
    DateTime timestamp {
        get {
            if (!isTimestampLoaded) {
                string data = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());
                long fileTime = Convert.ToInt64(data);
                isTimestampLoaded = true;
                _timestamp = DateTime.FromFileTimeUtc(fileTime);
            }
            return _timestamp;
        }
        set {
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            _timestamp = value;
        }
    }

    bool isTimesAwardedLoaded = false;
    int _timesAwarded;
    int timesAwarded {
        get {
            if (!isTimesAwardedLoaded) {
                isTimesAwardedLoaded = true;
                _timesAwarded = PlayerPrefs.GetInt(TimesAwardedKey, 0);
            }
            return _timesAwarded;
        }
        set {
            _timesAwarded = value;
            PlayerPrefs.SetInt(TimesAwardedKey, value);
        }
    }

    static readonly string TimestampKey = "Timestamp";
    static readonly string TimesAwardedKey = "TimesAwarded";

    #endregion

    public override void OnPreInit()
    {
        base.OnPreInit();
        ShowBackground = false;
    }

    public void Init() {
        SoundManager.PlaySound(AudioTypes.Popup);
        marketHandler.InitializeUI();

        HandleTimesAwarded();
        HandleRubyBonusButton();

        rubyBonusButton.OnRewardCollected += OnRubyCollected;
        rubyBonusButton.OnRewardCollected += marketHandler.UpdateUI;
    }

    void HandleRubyBonusButton() {
        // Ten collections are allowed per window; at ten or more the button is hidden.
        if (timesAwarded < 10) {
            rubyBonusButton.gameObject.SetActive(true);
        } else {
            rubyBonusButton.gameObject.SetActive(false);
        }
    }

    void HandleTimesAwarded() {
        // The value holds whole elapsed seconds and is compared with a reset length in seconds.
        // For example, with a reset of 3600, a window started 3601 seconds ago clears the count
        // and restarts the clock.
        long secondsPassed = (long)DateTime.UtcNow.Subtract(timestamp).TotalSeconds;
        if (secondsPassed >= GameManager.Instance.GameSettings.MarketRewardButtonResetSeconds) {
            timestamp = DateTime.UtcNow;
            timesAwarded = 0;
        }
    }

    void OnRubyCollected() {
        // The first collection in a window restarts the clock, so the reset period counts from the
        // first reward rather than from when the last window expired.
        if (timesAwarded == 0) {
            timestamp = DateTime.UtcNow;
        }
        timesAwarded++;
        HandleRubyBonusButton();
    }

    public void CloseButtonPressed() {
        rubyBonusButton.OnRewardCollected -= OnRubyCollected;
        rubyBonusButton.OnRewardCollected -= marketHandler.UpdateUI;

        Close();
    }
}
