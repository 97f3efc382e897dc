// Stand-in for the AppLovin MAX SDK callbacks: only the banner-loaded event, raised by the MoPub stand-in's CreateBanner.
using System;

public static class MaxSdkCallbacks
{
    public static Action<string> OnBannerAdLoadedEvent;
}
