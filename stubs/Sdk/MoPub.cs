// Stand-in for the MoPub ads SDK (MoPubBase, MoPubAndroid, MoPubManager): ads load on the next frame and show at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

    public class MediationSetting : Dictionary<string, object>
    {
        public class AdMob : MediationSetting { }
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
        public MediationSetting[] MediationSettings;
    }
}

public class MoPubAndroid : MoPubBase
{
    // Consent kept between runs: 0 not asked, 1 granted, -1 revoked.
    public const string ConsentKey = "StandIn.MoPub.Consent";

    public static bool? IsGdprApplicable => true;
    public static bool ShouldShowConsentDialog => PlayerPrefs.GetInt(ConsentKey, 0) == 0;
    public static bool CanCollectPersonalInfo => PlayerPrefs.GetInt(ConsentKey, 0) == 1;

    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        Debug.Log("Ad: sdk initialized " + sdkConfiguration.AdUnitId);
        NextFrame(() => MoPubManager.OnSdkInitalizedEvent?.Invoke(sdkConfiguration.AdUnitId));
    }

    public static void LoadBannerPluginsForAdUnits(string[] ids) { }
    public static void LoadInterstitialPluginsForAdUnits(string[] ids) { }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] ids) { }

    public static void ReportApplicationOpen(string iTunesAppId = null)
    {
        Debug.Log("Ad: application open reported");
    }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        Debug.Log("Ad: banner created " + adUnitId + " at " + position);
        // Answers on the AppLovin MAX banner-loaded event, not on a MoPub one.
        NextFrame(() => MaxSdkCallbacks.OnBannerAdLoadedEvent?.Invoke(adUnitId));
    }

    public static void DestroyBanner(string adUnitId)
    {
        Debug.Log("Ad: banner destroyed " + adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        // Every request loads and no failure event is ever raised.
        NextFrame(() => MoPubManager.OnInterstitialLoadedEvent?.Invoke(adUnitId));
    }

    public static void RequestRewardedVideo(string adUnitId, List<MediationSetting> mediationSettings = null,
        string keywords = null, string userDataKeywords = null, double latitude = 99999, double longitude = 99999,
        string customerId = null)
    {
        NextFrame(() => MoPubManager.OnRewardedVideoLoadedEvent?.Invoke(adUnitId));
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Debug.Log("Ad: interstitial shown " + adUnitId);
        // Dismissal is raised before this returns, with no ad on screen.
        MoPubManager.OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        Debug.Log("Ad: rewarded video shown " + adUnitId);
        // Reward and close are raised at once, before this returns.
        MoPubManager.OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
        MoPubManager.OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }

    // The game calls its init and request methods and then subscribes or resets its flags,
    // so the answers come on the next frame, as the device's would.
    private static void NextFrame(Action raise) => UnityMainThreadDispatcher.Instance().Enqueue(raise);

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            // Consent is only stored in PlayerPrefs and read back by ShouldShowConsentDialog and
            // CanCollectPersonalInfo.
            PlayerPrefs.SetInt(ConsentKey, 1);
            Debug.Log("Ad: consent granted");
        }

        public static void RevokeConsent()
        {
            PlayerPrefs.SetInt(ConsentKey, -1);
            Debug.Log("Ad: consent revoked");
        }
    }
}

public static class MoPubManager
{
    public static Action<string> OnSdkInitalizedEvent;
    public static Action<string> OnInterstitialLoadedEvent;
    public static Action<string> OnInterstitialDismissedEvent;
    public static Action<string> OnInterstitialExpiredEvent;
    public static Action<string> OnRewardedVideoLoadedEvent;
    public static Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static Action<string> OnRewardedVideoClosedEvent;
    public static Action<string> OnRewardedVideoExpiredEvent;
}
