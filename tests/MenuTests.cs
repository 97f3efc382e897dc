// Jobs 18-24: daily reward, missions, VIP offer, links, consent, settings and rate-us, and the
// rules they rest on (day cycle, VIP and rating counters, kept consent and settings).
using System;
using System.Globalization;
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own Play and disposes it, so kept prefs never leak between tests. Relaunch
/// and Reload keep prefs but differ in what else they reset.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// The timer is read once from the game's own asset data, so timestamps track the configured
    /// value rather than a fixed number.
    /// </summary>
    static readonly long DailyTimer = AssetData.Read("DailyRewardsManager.json").GetProperty("DailyRewardsTimerSeconds").GetInt64();

    // A later app run of a player who has launched before and answered the consent.
    static Play ReturningRun(Action setPrefs = null)
    {
        // The Play is built first because its constructor points PlayerPrefs at a fresh file;
        // prefs set before it would land in the previous file.
        var play = new Play();
        PlayerPrefs.SetInt("HasLaunchedBefore", 1);
        // The consent is already answered, so its dialog does not open over the popups under test.
        PlayerPrefs.SetInt(MoPubAndroid.ConsentKey, 1);
        // Runs after the launch and consent flags, so a test can override them too.
        setPrefs?.Invoke();
        // Unlike FirstStart, no consent tap is sent, since none is asked.
        return play.Start().Do("wait 1");
    }

    // The scene loaded again within the same app run.
    static void Reload(Play play) => play.Do("call CarLoadingManager.LoadScene GameScene", "wait 1");

    /// <summary>
    /// Ago(60) gives the UTC file-time ticks of one minute ago, as a string in the format the game
    /// keeps its stamps.
    /// </summary>
    static string Ago(double seconds) => DateTime.UtcNow.AddSeconds(-seconds).ToFileTimeUtc().ToString();

    /// <summary>
    /// The trailing newline makes this match a whole popup line, so one popup name cannot match as
    /// the start of a longer one.
    /// </summary>
    static bool Showing<T>(Play play) => play.Show().Contains("popup: " + typeof(T).Name + "\n");

    static double Rubies => CarUserDataManager.Instance.Currency;

    // ---- Daily reward

    [Fact]
    public void DailyRewardGivesDayOneRubiesOnTheSecondRun()
    {
        using var play = Play.FirstStart();
        Assert.False(Showing<DailyRewardsPopup>(play));

        // The first start offers nothing; the second app run offers day one.
        play.Relaunch().Do("wait 1");
        Assert.True(Showing<DailyRewardsPopup>(play));
        play.Do("call DailyRewardsPopup.OKButtonPressed", "wait 3");

        // Day one gives 10 rubies.
        Assert.Equal(10, Rubies);
        Assert.Equal(1, PlayerPrefs.GetInt("ClaimedDay"));
        Assert.False(Showing<DailyRewardsPopup>(play));
        // A relaunch right after the claim offers nothing, since the timer has barely started.
        play.Relaunch().Do("wait 1");
        Assert.False(Showing<DailyRewardsPopup>(play));
    }

    // The next day is offered only once DailyRewardsTimerSeconds have passed since the last claim,
    // also after day 5 has started the cycle again with a car claimed.
    [Theory]
    [InlineData(1, 0, -60, false, 0)]
    [InlineData(1, 0, 1, true, 20)]
    [InlineData(0, 1, -60, false, 0)]
    public void NextDayWaitsForTheTimer(int claimedDay, int claimedCars, int secondsPastTimer, bool offered, int rubies)
    {
        // Example rows: -60 stamps the claim a minute short of the timer, so nothing is offered. 1
        // stamps it a second past, so day two is offered and gives 20. A claimed day of 0 with one
        // car is a cycle restarted after day 5.
        using var play = ReturningRun(() =>
        {
            PlayerPrefs.SetInt("ClaimedDay", claimedDay);
            PlayerPrefs.SetInt("ClaimedCars", claimedCars);
            PlayerPrefs.SetString("DailyRewardTimestamp", Ago(DailyTimer + secondsPastTimer));
        });
        Assert.Equal(offered, Showing<DailyRewardsPopup>(play));
        if (offered)
        {
            play.Do("call DailyRewardsPopup.OKButtonPressed", "wait 3");
        }
        Assert.Equal(rubies, Rubies);
    }

    // Day 5 gives the next of the four daily cars; once all four are won it gives rubies. Either
    // way the cycle starts again at day 1.
    [Theory]
    [InlineData(0, 1, 0)]
    [InlineData(4, 4, 50)]
    public void DayFiveGivesADailyCarThenRubies(int carsBefore, int carsAfter, int rubies)
    {
        // A claimed day of 4 makes the next offer day 5, and the stamp one second past the timer
        // makes it due.
        using var play = ReturningRun(() =>
        {
            PlayerPrefs.SetInt("ClaimedDay", 4);
            PlayerPrefs.SetInt("ClaimedCars", carsBefore);
            PlayerPrefs.SetString("DailyRewardTimestamp", Ago(DailyTimer + 1));
        });
        var popup = Play.Find<DailyRewardsPopup>();
        // The car panel is hidden until the claim.
        Assert.False(((GameObject)SceneWiring.Get(popup, "carUnlockedPanel")).activeSelf);
        play.Do("call DailyRewardsPopup.OKButtonPressed", "wait 1");
        if (carsAfter > carsBefore)
        {
            // With no cars won before, the claim shows the first daily car's sprite and unlocks
            // CarDaily1.
            Assert.Same(DailyRewardsManager.Instance.DailyCarImages[0], ((Image)SceneWiring.Get(popup, "CarClaimImage")).sprite);
            Assert.True(CarUserDataManager.Instance.carDetails.List.First(c => c.Key == "CarDaily1").IsUnlocked);
        }
        // The extra wait lets the popup finish so the kept values below are final.
        play.Do("wait 3");

        // With all four cars already won, the count stays at 4 and the reward is 50 rubies
        // instead.
        Assert.Equal(carsAfter, PlayerPrefs.GetInt("ClaimedCars"));
        Assert.Equal(rubies, Rubies);
        // Either way the claimed day goes back to 0, which starts the cycle again.
        Assert.Equal(0, PlayerPrefs.GetInt("ClaimedDay"));
        Assert.False(Showing<DailyRewardsPopup>(play));
    }

    [Fact]
    public void NewUserGetsTheDailyRewardOnTheThirdRestart()
    {
        using var play = Play.FirstStart();
        // Each round begins before the offer is checked, so the popup must stay hidden through all
        // three rounds.
        for (int restart = 1; restart <= 3; restart++)
        {
            Assert.False(Showing<DailyRewardsPopup>(play));
            // The tap starts a run and the car is left to crash. The 8 seconds cover the run and
            // its end screen before Retry.
            play.Do("press", "wait 0.1", "release", "wait 8", "call EndGameScript.RetryButtonPressed", "wait 1");
        }
        Assert.True(Showing<DailyRewardsPopup>(play));
    }

    // ---- Missions

    [Fact]
    public void MissionsPopupHighlightsTheActiveMission()
    {
        using var play = Play.FirstStart(() =>
        {
            // Mission 0 is done and mission 1 is four rubies in, so mission 1 should be the active
            // one.
            PlayerPrefs.SetInt("Mission0Completed", 1);
            PlayerPrefs.SetInt("Mission1Progress", 4);
        });
        play.Do("call MenuButtons.OnMissionsButtonTap", "wait 1");

        var rows = UnityEngine.Object.FindObjectsOfType<MissionButton>();
        Assert.Equal(MissionsManager.Instance.Missions.List.Count, rows.Length);
        // Only the active mission's row shows its skip button.
        var skipButtons = rows.Where(r => ((GameObject)SceneWiring.Get(r, "skipButton")).activeSelf).ToArray();
        Assert.Equal("Collect 10 rubies", Assert.Single(skipButtons).MissionInfo.Description);
        Assert.Contains("progressText: 4/10", play.Show());

        play.Do("call MissionsPopup.CloseButtonPressed", "wait 1");
        Assert.False(Showing<MissionsPopup>(play));
        // The rows are destroyed when the popup closes.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MissionButton>());
    }

    // ---- VIP offer

    [Fact]
    public void VipOfferShowsOnTheSecondCheckAndFailsUnpaid()
    {
        using var play = Play.FirstStart();
        play.Relaunch().Do("wait 1");
        // The first relaunch is not yet the check that shows the offer.
        Assert.False(Showing<PopupVIP>(play));

        play.Relaunch().Do("wait 1");
        Assert.True(Showing<PopupVIP>(play));
        Assert.Contains("buttonPriceText: 3 day free trial, then $4.99 per week", play.Show());

        play.Do("call PopupVIP.OnPurchaseButtonTap", "wait 1");
        Assert.Contains(play.Log, l => l.StartsWith("Store: purchase refused"));
        // After the refusal, the loading popup is gone and no subscription is active.
        Assert.False(Showing<GarnoNo.Popup.PopupLoading>(play));
        Assert.False(PurchaseManager.Instance.IsSubActive);

        play.Do("call PopupVIP.CloseButtonPressed", "wait 1");
        Assert.False(Showing<PopupVIP>(play));
        // Closing the offer clears the kept flag.
        Assert.Equal(0, PlayerPrefs.GetInt("WillShowVIPPopup"));
    }

    [Fact]
    public void NewUserSeesTheVipOfferFromTheSixthCheck()
    {
        using var play = Play.FirstStart();
        int checks = 0;
        // The cap of 10 ends the loop if the offer never comes; the count check then fails instead
        // of hanging.
        while (!Showing<PopupVIP>(play) && checks < 10)
        {
            // Reload loads the scene again without a new app run, so each pass is one more check
            // within the same run.
            Reload(play);
            checks++;
        }
        Assert.Equal(6, checks);
    }

    // ---- Links

    [Fact]
    public void TermsAndPrivacyLinksOpenInTheBrowser()
    {
        using var play = Play.FirstStart();
        // The link with id_2 in the VIP text is clicked and opens in the in-app browser.
        play.Do("call GameManager.OpenVIPPurchaseMenu", "wait 1", "click OpenHyperlinks id_2");
        Assert.Contains("InAppBrowser: http://terms.example/terms/privacypolicy.html", play.Log);

        // The consent dialog is reopened from settings to click its own policy link.
        play.Do("call PopupVIP.CloseButtonPressed", "call SettingsPanel.OnConsentButtonTap", "wait 1", "click CustomConsentDialogLinkHandler google");
        Assert.Contains("InAppBrowser: https://policies.google.com/privacy", play.Log);
    }

    // ---- Consent

    [Fact]
    public void ConsentAnsweredOnFirstStartIsKeptAndHandedOn()
    {
        // A bare Start rather than FirstStart, so the consent is still unanswered and its dialog
        // shows.
        using var play = new Play().Start();
        play.Do("wait 1");
        Assert.True(Showing<GarnoNo.CustomConsentDialog.CustomConsentDialogPopup>(play));

        play.Do("call CustomConsentDialogPopup.OnAcceptButtonTap", "wait 1");

        Assert.Equal(1, PlayerPrefs.GetInt("AdsConsent"));
        Assert.Equal(1, PlayerPrefs.GetInt("AnalyticsConsent"));
        Assert.Contains("Ad: consent granted", play.Log);
        Assert.Contains("GameAnalytics: initialized", play.Log);
        // Last takes the final opt line, so the kept answer is opt in even if an earlier line said
        // otherwise.
        Assert.Equal("Tenjin: opt in", play.Log.Last(l => l.StartsWith("Tenjin: opt")));
    }

    [Fact]
    public void DeclinedConsentIsKeptUntilChangedInSettings()
    {
        using var play = new Play().Start();
        play.Do("wait 1", "call CustomConsentDialogPopup.OnDeclineButtonTap", "wait 1");
        Assert.Equal(0, PlayerPrefs.GetInt("AdsConsent"));
        Assert.Equal(0, PlayerPrefs.GetInt("AnalyticsConsent"));

        // The log is cleared so the checks below see only what the next run does.
        play.Log.Clear();
        play.Relaunch().Do("wait 1");
        Assert.False(Showing<GarnoNo.CustomConsentDialog.CustomConsentDialogPopup>(play));
        // The declined answer is handed on again at startup, and analytics stays off.
        Assert.Contains("Ad: consent revoked", play.Log);
        Assert.Contains("Tenjin: opt out", play.Log);
        Assert.DoesNotContain("GameAnalytics: initialized", play.Log);

        // The answer can be changed later from settings, and accepting there starts analytics.
        play.Do("call SettingsPanel.OnConsentButtonTap", "wait 1", "call CustomConsentDialogPopup.OnAcceptButtonTap", "wait 1");
        Assert.Contains("Ad: consent granted", play.Log);
        Assert.Contains("GameAnalytics: initialized", play.Log);
        Assert.Equal(1, PlayerPrefs.GetInt("AdsConsent"));
    }

    // ---- Settings

    [Fact]
    public void SettingsSwitchSoundAndHapticsAndShowTheLeaderboard()
    {
        using var play = Play.FirstStart();
        play.Do("call SettingsPanel.OnSettingsButtonTap", "wait 1");
        var panel = Play.Find<SettingsPanel>();
        var sound = (RectTransform)SceneWiring.Get(panel, "soundButton");
        Assert.True(sound.gameObject.activeSelf);
        // The restore button is present but cannot be pressed.
        Assert.False(((RectTransform)SceneWiring.Get(panel, "restoreButton")).GetComponent<Button>().interactable);

        play.Do("call SettingsPanel.OnMusicButtonTap", "call SettingsPanel.OnHapticButtonTap", "call SettingsPanel.OnLeaderboardButtonTap");
        // The music toggle turns sound off both in prefs and in the live volume.
        Assert.Equal(0, PlayerPrefs.GetInt("SoundSettingKey"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("HapticDisabled"));
        Assert.Contains(play.Log, l => l.StartsWith("Leaderboard"));

        play.Do("call SettingsPanel.OnSettingsButtonTap", "wait 1");
        // A second tap on the settings button closes the panel and hides its sound button.
        Assert.False(sound.gameObject.activeSelf);
    }

    [Fact]
    public void SoundAndHapticsOffAreAppliedOnTheNextRun()
    {
        using var play = Play.FirstStart();
        play.Do("call SettingsPanel.OnMusicButtonTap", "call SettingsPanel.OnHapticButtonTap");
        // The volume is set back to 1, so the 0 seen after the relaunch comes from the kept
        // setting.
        AudioListener.volume = 1;

        play.Relaunch().Do("wait 1", "press", "wait 0.1", "release", "wait 8");

        Assert.Equal(0f, AudioListener.volume);
        // The score 0 line shows the run was played to its end, yet no haptic line was logged
        // during it.
        Assert.Contains("GameAnalytics: progression Complete game score 0", play.Log);
        Assert.DoesNotContain(play.Log, l => l.StartsWith("Haptic:"));
    }

    // ---- Rate-us

    [Fact]
    public void RatingPopupAtTheFifthStartOpensTheStore()
    {
        using var play = Play.FirstStart();
        // Four reloads after the first start show no rating popup.
        for (int check = 1; check < 5; check++)
        {
            Reload(play);
            Assert.False(Showing<PopupRating>(play));
        }
        Reload(play);
        Assert.True(Showing<PopupRating>(play));

        play.Do("call PopupRating.OnOkPressed", "wait 1");
        // OK opens the store page of this app's own identifier and marks the game rated.
        Assert.Contains("OpenURL: market://details?id=" + Application.identifier, play.Log);
        Assert.Equal(1, PlayerPrefs.GetInt("Rating.Rated"));
        Assert.False(Showing<PopupRating>(play));
    }

    // After the first showing the popup comes back every PlayCountToShowReview starts while the
    // player says no thanks, and never once rated.
    [Fact]
    public void RatingComesBackUntilRated()
    {
        using var play = ReturningRun(() =>
        {
            // The kept VIP flag is cleared and the manager's flag is set false below, so no VIP
            // offer takes a start's place.
            PlayerPrefs.SetInt("WillShowVIPPopup", 0);
            PlayerPrefs.SetInt("Rating.InitialPopupShown", 1);
            // The first showing is already done, and the wait counter starts at 1.
            PlayerPrefs.SetInt("Rating.WaitCount", 1);
        });
        // The routine VIP offer, which would take a start's place, is not due in this run.
        CarUserDataManager.Instance.WillShowRoutineVIPPopup = false;
        var shown = "";
        for (int start = 1; start <= 5; start++)
        {
            if (start > 1) Reload(play);
            bool rating = Showing<PopupRating>(play);
            // One mark per start: "+" when the popup shows, "-" when it does not.
            shown += rating ? "+" : "-";
            if (rating) play.Do("call PopupRating.OnNoThanksPressed", "wait 1");
        }
        // The showings fall three starts apart, and No thanks does not stop them.
        Assert.Equal("-+--+", shown);
        Assert.Equal(0, PlayerPrefs.GetInt("Rating.Rated"));

        // Once rated, three reloads cover a full gap, and the popup still stays away.
        PlayerPrefs.SetInt("Rating.Rated", 1);
        Reload(play);
        Reload(play);
        Reload(play);
        Assert.False(Showing<PopupRating>(play));
    }
}
