// Job 25: interstitials, analytics events and the leaderboard around play, and the interstitial
// rules of AdsManager (first-session rule, gameplay interval, none without ads).
using System.Linq;
using UnityEngine;
using Xunit;

public class AdsTests
{
    const string Shown = "Ad: interstitial shown";

    // One solo game from the menu: a tap starts it, the car runs into the first turn's wall.
    static void CrashOnce(Play play) => play.Do("press", "wait 0.1", "release", "wait 8");

    // Gameplay of that many seconds as the game reports it to AdsManager.
    static void Played(Play play, float seconds) =>
        play.Do("call AdsManager.StartNewGameplayTimer", "wait " + seconds, "call AdsManager.HandleEndGameplay");

    [Fact]
    public void SecondShortGameShowsAnInterstitialAndEventsAreLogged()
    {
        using var play = Play.FirstStart();
        CrashOnce(play);
        Assert.DoesNotContain(play.Log, l => l.StartsWith(Shown));
        Assert.Contains("GameAnalytics: progression Start game", play.Log);
        Assert.Contains("GameAnalytics: progression Complete game score 0", play.Log);

        play.Do("call EndGameScript.RetryButtonPressed", "wait 1");
        CrashOnce(play);
        Assert.Single(play.Log, l => l.StartsWith(Shown));

        play.Do("call EndGameScript.RetryButtonPressed", "wait 1", "call SettingsPanel.OnLeaderboardButtonTap");
        Assert.Contains("Leaderboard " + GameCenterManager.Instance.LeaderboardIdAndroid + ": 0", play.Log);
    }

    // Until the first interstitial, two ended games or 10 s of play allow one.
    [Theory]
    [InlineData(3f, 2, true)]
    [InlineData(10f, 1, true)]
    [InlineData(9f, 1, false)]
    public void FirstSessionRule(float seconds, int games, bool allowed)
    {
        using var play = Play.FirstStart();
        for (int i = 0; i < games; i++)
        {
            Played(play, seconds / games);
        }
        Assert.Equal(allowed, AdsManager.Instance.CanShowInterstitial());
    }

    // After one is shown, the next needs the interval (25 s unless remote config says otherwise) of play.
    [Fact]
    public void AfterAnInterstitialTheNextWaitsForTheInterval()
    {
        using var play = Play.FirstStart();
        Played(play, 1);
        Played(play, 1);
        Assert.True(AdsManager.Instance.TryShowInterstitial());
        Assert.Single(play.Log, l => l.StartsWith(Shown));

        play.Do("wait 1");
        Played(play, 12);
        Played(play, 12);
        Assert.False(AdsManager.Instance.TryShowInterstitial());
        Played(play, 2);
        Assert.True(AdsManager.Instance.TryShowInterstitial());
    }

    [Fact]
    public void NoInterstitialOrBannerWithoutAds()
    {
        using var play = Play.FirstStart(() => PlayerPrefs.SetInt("HasSubscriptionChargedKey", 1));
        Played(play, 30);
        Played(play, 30);

        Assert.False(AdsManager.Instance.CanShowInterstitial());
        Assert.DoesNotContain(play.Log, l => l.StartsWith(Shown) || l.StartsWith("Ad: banner created"));
    }
}
