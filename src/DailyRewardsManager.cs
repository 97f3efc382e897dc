/*
 * Runs a five-step daily reward cycle held in PlayerPrefs: the claimed step, the number of car
 * rewards granted and the time of the last claim. On Start it may open the rewards popup.
 * ShowDailyRewards takes the popup's buttons and marks each one claimed, ready or waiting, based
 * on ClaimedDay and the seconds since the last claim. DailyRewardButtonPressed grants the next
 * step, saves the time and plays the currency animation. Steps one to four give rubies; step five
 * gives a car until four have been granted, then rubies, and starts the cycle over.
 */
using System;
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;

public class DailyRewardsManager : MonoSingleton<DailyRewardsManager>
{
    /// <summary>
    /// Stored as a string holding the UTC file time, because PlayerPrefs has no 64-bit integer
    /// type.
    /// </summary>
    private static readonly string TimestampKey = "DailyRewardTimestamp"; 
    private bool isTimestampLoaded;
    private DateTime timestamp;

    private bool isClaimedDayLoaded;
    private int claimedDay;
    private static readonly string ClaimedDayKey = "ClaimedDay"; 
    
    private bool isClaimedCarsLoaded;
    private int claimedCars;
    private static readonly string ClaimedCarsKey = "ClaimedCars"; 
    
    public DateTime Timestamp
    {
        get
        {
            if (!isTimestampLoaded)
            {
                // With no saved key the default is the current time, so a first read makes
                // elapsedSeconds about zero.
                string storedDate = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());
                long fileTime = Convert.ToInt64(storedDate);
                
                isTimestampLoaded = true;
                timestamp = DateTime.FromFileTimeUtc(fileTime);
            }

            return timestamp;
        }
        set
        {
            // Writes through to PlayerPrefs and the cached value together.
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            timestamp = value;
        }
    }

    /// <summary>
    /// Index of the next step to claim, from 0 to 4. It serves both as a button index and to pick
    /// the Handle method.
    /// </summary>
    private int ClaimedDay
    {
        get
        {
            if (!isClaimedDayLoaded)
            {
                claimedDay = PlayerPrefs.GetInt(ClaimedDayKey, 0);
            }

            return claimedDay;
        }
        set
        {
            claimedDay = value;
            PlayerPrefs.SetInt(ClaimedDayKey, value);
        }
    }
    
    /// <summary>
    /// Count of step-five car rewards granted; it stops growing at 4.
    /// </summary>
    public int ClaimedCars
    {
        get
        {
            if (!isClaimedCarsLoaded)
            {
                claimedCars = PlayerPrefs.GetInt(ClaimedCarsKey, 0);
            }

            return claimedCars;
        }

        set
        {
            claimedCars = value;
            PlayerPrefs.SetInt(ClaimedCarsKey, value);
        }
    }

    [SerializeField] private List<int> DailyRewards;
    /// <summary>
    /// Seconds that must pass after the last claim before the next step becomes ready.
    /// </summary>
    [SerializeField] private ulong DailyRewardsTimerSeconds;
    public List<Sprite> DailyCarImages;
    [SerializeField] private DailyRewardsPopup popupTemplate;
    private List<DailyRewardButton> buttons;

    public bool IsTesting;
    
    private void Awake()
    {
    }

    public bool IsDailyRewardOverride;
    
    /// <summary>
    /// The popup is considered only on the third initial game or on the first load of a session. A
    /// new user on first load is skipped unless it is also the third game. The popup opens when
    /// nothing has been claimed yet or the timer has run out, and IsInitialLoad is cleared either
    /// way.
    /// </summary>
    void Start()
    {
        if (CarUserDataManager.Instance.InitialGameCount == 3 || CarLoadingManager.Instance.IsInitialLoad)
        {
            if (!CarUserDataManager.Instance.IsNewUser || CarUserDataManager.Instance.InitialGameCount == 3)
            {
                if ((ClaimedDay == 0 && ClaimedCars == 0) || elapsedSeconds >= DailyRewardsTimerSeconds)
                {
                    ShowDailyRewards();
                }
            }

            CarLoadingManager.Instance.IsInitialLoad = false;
        }
    }
    
    void Update()
    {
        
    }

    /// <summary>
    /// Needs buttons from ShowDailyRewards. The ruby start position comes from the current step's
    /// button before ClaimedDay changes. Example: ClaimedDay 4 with ClaimedCars 4 grants
    /// DailyRewards[4], doubled under an active subscription, and resets ClaimedDay to 0.
    /// </summary>
    public void DailyRewardButtonPressed()
    {
        var day = ClaimedDay + 1;
        var rubyAmount = 0;

        var pos = buttons[ClaimedDay].RubyPos;
        
        switch (day)
        {
            case 1:
                rubyAmount = DailyRewards[0];
                ClaimedDay = 1;
                break;
            case 2:
                rubyAmount = DailyRewards[1];
                ClaimedDay = 2;
                break;
            case 3:
                rubyAmount = DailyRewards[2];
                ClaimedDay = 3;
                break;
            case 4:
                rubyAmount = DailyRewards[3];
                ClaimedDay = 4;
                break;
            case 5:
                // The first four step-five claims grant a car and no rubies, so rubyAmount stays 0
                // and no animation plays.
                if (ClaimedCars < 4)
                {
                    ClaimedCars++;
                }
                else
                {
                    rubyAmount = DailyRewards[4];
                }
                ClaimedDay = 0;
                break;
            default:
                break;
        }
        
        // Saved for every step, so the next step waits DailyRewardsTimerSeconds from now.
        SetTimestamp();

        // Doubling 0 still gives 0, so car rewards skip the animation below.
        rubyAmount *= PurchaseManager.Instance.IsSubActive ? 2 : 1;
        if (rubyAmount > 0 && GameManager.Instance.CurrencyPanel != null)
        {
            GameManager.Instance.CurrencyPanel.AddValueWithAnimation(pos, rubyAmount, false);    
        }
    }

    public void SetTimestamp()
    {
        Timestamp = DateTime.UtcNow;
    }

    public void ShowDailyRewards()
    {
        // Initialize runs before the buttons are fetched, so they are set up for the current step
        // before HandleButtons assigns their states.
        DailyRewardsPopup popup = Instantiate(popupTemplate);
        PopupManager.Instance.Show(popup, 0f, false);

        popup.Initialize(ClaimedDay);
        buttons = popup.GetButtons();

        HandleButtons();
    }

    private void HandleButtons()
    {
        switch (ClaimedDay)
        {
            case 0:
                HandleDay1();
                break;
            case 1:
                HandleDay2();
                break;
            case 2:
                HandleDay3();
                break;
            case 3:
                HandleDay4();
                break;
            case 4:
                HandleDay5();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A negative span, such as a stored time later than the clock, is clamped to 0 instead of
    /// being cast to the unsigned type.
    /// </summary>
    private ulong elapsedSeconds
    {
        get
        {
            DateTime start = Timestamp;
            DateTime end = DateTime.UtcNow;
            TimeSpan span = end.Subtract(start);
            double totalSeconds = span.TotalSeconds;
            return totalSeconds > 0 ? (ulong)totalSeconds : 0;
        }
    }

    /// <summary>
    /// At the start of a cycle the first button is ready at once if no car has been granted yet, so
    /// a new player can claim right away. After a full cycle it waits for the timer. The fifth
    /// button also receives ClaimedCars.
    /// </summary>
    private void HandleDay1()
    {
        var first = buttons[0];
        var second = buttons[1];
        var third = buttons[2];
        var fourth = buttons[3];
        var fifth = buttons[4];
        
        if (ClaimedCars == 0)
        {
            first.Initialize(DailyRewards[0], DailyRewardState.Ready);
        }
        else
        {
            if (elapsedSeconds >= DailyRewardsTimerSeconds)
            {
                first.Initialize(DailyRewards[0], DailyRewardState.Ready);
            }
            else
            {
                first.Initialize(DailyRewards[0], DailyRewardState.Waiting);
            }
        }

        second.Initialize(DailyRewards[1], DailyRewardState.Waiting);
        third.Initialize(DailyRewards[2], DailyRewardState.Waiting);
        fourth.Initialize(DailyRewards[3], DailyRewardState.Waiting);
        fifth.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }

    /// <summary>
    /// Earlier steps show as claimed, the current step is ready only after the timer, and later
    /// steps wait. HandleDay3 to HandleDay5 follow the same pattern shifted by one step.
    /// </summary>
    private void HandleDay2()
    {
        var first = buttons[0];
        var second = buttons[1];
        var third = buttons[2];
        var fourth = buttons[3];
        var fifth = buttons[4];
        
        first.Initialize(DailyRewards[0], DailyRewardState.Claimed);
        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            second.Initialize(DailyRewards[1], DailyRewardState.Ready);
        }
        else
        {
            second.Initialize(DailyRewards[1], DailyRewardState.Waiting);
        }
        third.Initialize(DailyRewards[2], DailyRewardState.Waiting);
        fourth.Initialize(DailyRewards[3], DailyRewardState.Waiting);
        fifth.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }

    private void HandleDay3()
    {
        var first = buttons[0];
        var second = buttons[1];
        var third = buttons[2];
        var fourth = buttons[3];
        var fifth = buttons[4];
        
        first.Initialize(DailyRewards[0], DailyRewardState.Claimed);
        second.Initialize(DailyRewards[1], DailyRewardState.Claimed);
        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            third.Initialize(DailyRewards[2], DailyRewardState.Ready);
        }
        else
        {
            third.Initialize(DailyRewards[2], DailyRewardState.Waiting);
        }
        fourth.Initialize(DailyRewards[3], DailyRewardState.Waiting);
        fifth.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }
    
    private void HandleDay4()
    {
        var first = buttons[0];
        var second = buttons[1];
        var third = buttons[2];
        var fourth = buttons[3];
        var fifth = buttons[4];
        
        first.Initialize(DailyRewards[0], DailyRewardState.Claimed);
        second.Initialize(DailyRewards[1], DailyRewardState.Claimed);
        third.Initialize(DailyRewards[2], DailyRewardState.Claimed);
        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            fourth.Initialize(DailyRewards[3], DailyRewardState.Ready);
        }
        else
        {
            fourth.Initialize(DailyRewards[3], DailyRewardState.Waiting);

        }
        fifth.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }
    
    /// <summary>
    /// All four ruby steps are claimed, and the fifth becomes ready once the timer has run out.
    /// </summary>
    private void HandleDay5()
    {
        var first = buttons[0];
        var second = buttons[1];
        var third = buttons[2];
        var fourth = buttons[3];
        var fifth = buttons[4];
        
        first.Initialize(DailyRewards[0], DailyRewardState.Claimed);
        second.Initialize(DailyRewards[1], DailyRewardState.Claimed);
        third.Initialize(DailyRewards[2], DailyRewardState.Claimed);
        fourth.Initialize(DailyRewards[3], DailyRewardState.Claimed);
        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            fifth.Initialize(DailyRewards[4], DailyRewardState.Ready, ClaimedCars);
        }
        else
        {
            fifth.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
        }
    }
}
