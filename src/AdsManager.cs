/*
 * Tracks which ad units have a loaded ad, decides when interstitials may appear, and passes
 * consent choices on to the ad and analytics SDKs. InitializeSdk must run first; its one-shot
 * initialization callback subscribes the load and dismiss handlers, requests the first ads, and
 * either shows the consent dialog or applies the stored consent through OnConsentChange. Gameplay
 * code calls StartNewGameplayTimer and HandleEndGameplay to add played milliseconds to
 * totalDiffFromLastShow. CanShowInterstitial compares that total against an interval, and
 * TryShowInterstitial resets it after a show. OnApplicationPause saves the time the app was left
 * in PlayerPrefs and, on return, may show or request an interstitial.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using GameAnalyticsSDK;
using GarnoNo;
using UnityEngine;
using UnityEngine.Analytics;
using Fabric.Runtime;
using System.Linq;

public class AdsManager : MonoSingleton<AdsManager>
{
    /// <summary>
    /// Keys come only from the three unit arrays, added in Init. Reads through the indexer throw
    /// for any other unit, while assignments in the event handlers would add it.
    /// </summary>
    private readonly Dictionary<string, bool> adUnitToLoadedMapping = new Dictionary<string, bool>();
    private readonly string[] _bannerAdUnits = {"YOUR_BANNER_AD_UNIT_ID"};
    private readonly string[] _interstitialAdUnits = {"YOUR_INTERSTITIAL_AD_UNIT_ID"};
    private readonly string[] _rewardedVideoAdUnits = {"YOUR_REWARDED_VIDEO_AD_UNIT_ID"};
    private bool isEventsSet;

    public bool HasDisplayedAdOnLastGame { get; set; }
    public bool HasBanner => adUnitToLoadedMapping[_bannerAdUnits[0]];
    private readonly static string TimestampKey = "OffGameTimestamp";
    /// <summary>
    /// Stays true from Start until the first interstitial is shown, and while it is true
    /// CanShowInterstitial also accepts the looser first-session rule.
    /// </summary>
    private bool isFirstBoot;
    /// <summary>
    /// Holds the milliseconds of gameplay, not wall-clock time, accumulated since the last
    /// interstitial.
    /// </summary>
    private double totalDiffFromLastShow;
    private double lastGameplayStartTime;
    private double lastRewardedShownTime;
    private int deathCount;

    private bool isAnalyticsInitialized;

    /// <summary>
    /// The value is 0 until consent is first applied, 1 when granted and -1 when revoked, so the
    /// consent methods call the SDKs only when the status actually changes.
    /// </summary>
    private int adsConsentStatus;
    private int analyticsConsentStatus;

    private bool isOffGameTimestampLoaded;
    private DateTime _offGameTimestamp;

    /// <summary>
    /// Set before an ad is shown so that the pause and resume the ad causes is not treated as the
    /// player leaving; the dismiss handlers clear it.
    /// </summary>
    private bool pausedFromAd;

    DateTime offGameTimestamp
    {
        get
        {
            // The timestamp is read lazily once. When nothing is saved it defaults to now, so the
            // elapsed time starts at 0; it is stored as a file-time string.
            if (!isOffGameTimestampLoaded)
            {
                string storedDate = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());
                long fileTime = Convert.ToInt64(storedDate);
                isOffGameTimestampLoaded = true;
                _offGameTimestamp = DateTime.FromFileTimeUtc(fileTime);
            }
            return _offGameTimestamp;
        }

        set
        {
            // Save the value
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            _offGameTimestamp = value;
        }
    }

    /// <summary>
    /// Gives the whole seconds since the saved timestamp, or 0 if the clock moved backwards; for
    /// example, a timestamp saved 90.7 s ago gives 90.
    /// </summary>
    int offGameElapsedSeconds
    {
        get
        {
            DateTime SavedTime = offGameTimestamp;
            //Get the DateTime for this instant
            var tCurrent = DateTime.UtcNow;
            //Subtract the previous time from now to get a TimeSpan for the differance
            TimeSpan diff = tCurrent.Subtract(SavedTime);
            //Get the number of seconds that have elapsed.
            double elapsedTotalSeconds = diff.TotalSeconds;

            //You can't progress negative seconds, but in case your clock 
            //changes or something you can double check the diff is positive.
            var totalOfflineSeconds = elapsedTotalSeconds > 0 ? (int) (elapsedTotalSeconds) : 0;
            return totalOfflineSeconds;
        }
    }

    public override void Init()
    {
        base.Init();
        AddAdUnitsToStateMaps(_bannerAdUnits);
        AddAdUnitsToStateMaps(_interstitialAdUnits);
        AddAdUnitsToStateMaps(_rewardedVideoAdUnits);
        // Unity's own analytics and device stats are switched off at startup, before any consent
        // is known.
        Analytics.enabled = false;
        Analytics.deviceStatsEnabled = false;
    }

    private void Start()
    {
        isFirstBoot = true;
        isEventsSet = false;
    }

    public void InitializeSdk()
    {
        var adunit = _bannerAdUnits[0];

        // npa "1" asks AdMob for non-personalised ads when MoPub reports that personal info can't
        // be collected. The value is read when this configuration is built, so later requests
        // build their own setting.
        var config = new MoPubBase.SdkConfiguration
        {
            AdUnitId = adunit,
            MediationSettings = new MoPubBase.MediationSetting.AdMob[]
            {
                new MoPubBase.MediationSetting.AdMob()
                {
                    {"npa",MoPubAndroid.CanCollectPersonalInfo?"0":"1"}
                }
            }
        };

        MoPubAndroid.ReportApplicationOpen(null);

        MoPubAndroid.InitializeSdk(config);
        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);
        
        // The handler unsubscribes itself after its first run, and isEventsSet stops a repeated
        // callback from subscribing the handlers twice.
        MoPubManager.OnSdkInitalizedEvent += OnSdkInitializedEvent;
    }

    private void OnSdkInitializedEvent(string adUnitId)
    {
        if (isEventsSet)
        {
            return;
        }

        isEventsSet = true;

        // Banner and interstitial setup happen only while ads haven't been removed; rewarded video
        // is always requested.
        if (MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits.First(), string.Empty, string.Empty);
            MoPubAndroid.CreateBanner(_bannerAdUnits.First(), MoPubBase.AdPosition.BottomCenter);
            MoPubManager.OnInterstitialLoadedEvent += AdLoaded;
            MoPubManager.OnInterstitialDismissedEvent += AdIntersDismissed;
            MoPubManager.OnInterstitialExpiredEvent += AdIntersDismissed;
        }

        MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits.First(), null, null, null, 99999, 99999, null);
        MoPubManager.OnRewardedVideoLoadedEvent += AdLoaded;
        MoPubManager.OnRewardedVideoClosedEvent += AdRewardDismissed;
        MoPubManager.OnRewardedVideoExpiredEvent += AdRewardDismissed;

        // The dialog appears only when no game is running or finished, and Tenjin stays opted out
        // until the player answers.
        if (MoPubAndroid.ShouldShowConsentDialog && !GameManager.Instance.IsStarted && !GameManager.Instance.IsFinished)
        {
            CustomConsentDialogManager.Instance.ShowConsentDialog(true);
            TenjinSDKManager.Instance.BaseTenjin.OptOut();
        } else
        {
            OnConsentChange();
        }

        MoPubManager.OnSdkInitalizedEvent -= OnSdkInitializedEvent;
    }


    public void OnConsentChange()
    {
        AdsConsent(CustomConsentDialogManager.Instance.AdsConsent);
        AnalyticsConsent(CustomConsentDialogManager.Instance.AnalyticsConsent);
    }

    public void AnalyticsConsent(bool granted)
    {
        if (granted)
        {
            // Repeated calls with the same choice do nothing. The SDKs are initialised once even
            // if consent is revoked and granted again; only the Tenjin opt-in repeats.
            if (analyticsConsentStatus != 1)
            {
                if (!isAnalyticsInitialized)
                {
                    isAnalyticsInitialized = true;
                    Fabric.Runtime.Fabric.Initialize();
                    GameAnalytics.Initialize();
                    // Unity's bool conversion makes this false when the FirebaseManager instance
                    // is null or destroyed.
                    if (FirebaseManager.Instance)
                    {
                        FirebaseManager.Instance.StartFirebase();
                    }
                }

                TenjinSDKManager.Instance.BaseTenjin.OptIn();
                analyticsConsentStatus = 1;
            }
        }
        else
        {
            if (analyticsConsentStatus != -1)
            {
                TenjinSDKManager.Instance.BaseTenjin.OptOut();
                analyticsConsentStatus = -1;
            }
        }
    }

    public void AdsConsent(bool granted)
    {
        if (granted)
        {
            if (adsConsentStatus != 1)
            {
                MoPubAndroid.PartnerApi.GrantConsent();
                adsConsentStatus = 1;
            }
        }
        else
        {
            if (adsConsentStatus != -1)
            {
                MoPubAndroid.PartnerApi.RevokeConsent();
                adsConsentStatus = -1;
            }
        }
    }

    private void AddAdUnitsToStateMaps(IEnumerable<string> adUnits)
    {
        foreach (var adUnit in adUnits)
        {
            // Dictionary.Add throws on a duplicate key, so each unit ID must appear only once
            // across the arrays and Init must not run twice.
            adUnitToLoadedMapping.Add(adUnit, false);
        }
    }

    /// <summary>
    /// The banner height is ignored; only the loaded flag is recorded.
    /// </summary>
    public void BannerLoaded(string adUnitId, float height)
    {
        AdLoaded(adUnitId);
    }

    public void AdLoaded(string adUnit)
    {
        adUnitToLoadedMapping[adUnit] = true;
    }

    public void AdIntersDismissed(string adUnit)
    {
        // A replacement is requested at once, so an ad can be ready for the next show.
        MoPubAndroid.RequestInterstitialAd(adUnit, string.Empty, string.Empty);
        adUnitToLoadedMapping[adUnit] = false;
        pausedFromAd = false;
    }

    public void AdRewardDismissed(string adUnit)
    {
        MoPubAndroid.RequestRewardedVideo(adUnit, new List<MoPubBase.MediationSetting>
        {
            new MoPubBase.MediationSetting.AdMob()
            {
                {"npa",MoPubAndroid.CanCollectPersonalInfo?"0":"1"}
            }
        }, null, null, 99999, 99999, null);
        adUnitToLoadedMapping[adUnit] = false;
        lastRewardedShownTime = Time.time*1000;
        pausedFromAd = false;
    }

    public bool TryShowInterstitial()
    {
        var unit = _interstitialAdUnits.First();
        // When the interval isn't reached or no ad is loaded, an ad is requested if one is missing
        // and ads are enabled, and the last game is marked as having had no ad.
        if (!CanShowInterstitial() || !adUnitToLoadedMapping[unit])
        {
            if (!adUnitToLoadedMapping[unit] && MonoSingleton<PurchaseManager>.Instance.HasAds)
            {
                MoPubAndroid.RequestInterstitialAd(unit, string.Empty, string.Empty);
            }

            HasDisplayedAdOnLastGame = false;
            return false;
        }

        HasDisplayedAdOnLastGame = true;
        pausedFromAd = true;
        MoPubAndroid.ShowInterstitialAd(unit);
        // Resetting here makes the next interval count from this show, and clearing isFirstBoot
        // ends the first-session rule.
        ResetTimer();
        isFirstBoot = false;
        return true;
    }

    public bool CanShowInterstitial()
    {
        if (MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            if (isFirstBoot)
            {
                // For example, two first-session games of 3 s each give 6000 ms, below 10000, but
                // deathCount reaches 2 and the check passes.
                if (totalDiffFromLastShow >= 10000 || deathCount >= 2)
                { return true; }
            }

            // 25 seconds is kept if the Firebase lookup throws. The value is in seconds and is
            // compared in milliseconds, so 30 needs 30000 ms of gameplay.
            var minInterstitialInterval = 25f;
            try { 
            minInterstitialInterval = FirebaseManager.Instance.GetAdsInterval(); } catch { }
            if (totalDiffFromLastShow >= minInterstitialInterval * 1000)
            {
                return true;
            }
        }

        return false;
    }

    public void StartNewGameplayTimer()
    {
        // Time.time is converted from seconds to milliseconds to match HandleEndGameplay, which
        // reads this value to measure the game.
        lastGameplayStartTime = Time.time * 1000;
    }

    public void HandleEndGameplay()
    {
        totalDiffFromLastShow += Time.time * 1000 - lastGameplayStartTime;
        if (isFirstBoot)
        {
            // Deaths are counted only until the first interstitial is shown.
            deathCount++;
        }
    }

    public void ResetTimer()
    {
        totalDiffFromLastShow = 0;
    }

    public void ShowRewarded()
    {
        pausedFromAd = true;
        MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits.First());
    }

    public bool CanShowRewarded()
    {
        // Returns the cached flag, and when no ad is loaded it also starts a new request so that a
        // later call may succeed.
        var result = adUnitToLoadedMapping[_rewardedVideoAdUnits.First()];
        if (!result)
        {
            MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits.First(), new List<MoPubBase.MediationSetting>
            {
                new MoPubBase.MediationSetting.AdMob()
                {
                    {"npa",MoPubAndroid.CanCollectPersonalInfo?"0":"1"}
                }
            }, null, null, 99999, 99999, null);
        }

        return result;
    }

    public void DestroyBanner()
    {
        MoPubAndroid.DestroyBanner(_bannerAdUnits.First());
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // The moment the player leaves is saved in PlayerPrefs, so the time away can be
            // measured after the app resumes.
            offGameTimestamp = DateTime.UtcNow;
        }
        else
        {
            if (pausedFromAd)
            {
                return;
            }
                
            // After more than 60 s away with ads enabled, a loaded interstitial is shown without
            // checking CanShowInterstitial or resetting the gameplay total; otherwise one is only
            // requested.
            if (offGameElapsedSeconds > 60 && MonoSingleton<PurchaseManager>.Instance.HasAds)
            {
                var unit = _interstitialAdUnits.First();
                if (adUnitToLoadedMapping[unit])
                {
                    pausedFromAd = true;
                    MoPubAndroid.ShowInterstitialAd(unit);
                }
                else
                {
                    MoPubAndroid.RequestInterstitialAd(unit, string.Empty, string.Empty);
                }
            }
        }
    }
}
