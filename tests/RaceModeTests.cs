using System.Linq;
using UnityEngine;
using Xunit;

// Race mode: unlocking and switching, a race against computer cars, and its results.
public class RaceModeTests
{
    static Play RaceReady()
    {
        var play = new Play();
        PlayerPrefs.SetInt("IsTutorialShown", 1);
        PlayerPrefs.SetInt("IsMultiplayerUnlocked", 1);
        PlayerPrefs.SetInt("MultiplayerConfigKey", 1);
        play.Start().Do("call CustomConsentDialogPopup.OnAcceptButtonTap", "wait 0.5");
        return play;
    }

    // Drives turn after turn until the race ends for the player.
    static void DriveToTheEnd(Play play)
    {
        while (!GameManager.Instance.IsFinished && Drive.Turns(play, 1))
        {
        }
        play.Do("wait 2");
    }

    [Fact]
    public void MissionsUnlockRaceModeOnceAndTheSwitchKeepsTheMode()
    {
        using var play = new Play();
        PlayerPrefs.SetString("Currency", "1000");
        play.Start().Do("call CustomConsentDialogPopup.OnAcceptButtonTap", "wait 0.5");

        play.Do("call GameModeController.OnSwitchButtonTap", "wait 0.5");
        Assert.False(RacingManager.Instance.IsMultiplayer);
        Assert.Contains("tapToSwitchText: Complete 3 Challenges", play.Show());

        play.Do("call MenuButtons.OnMissionsButtonTap", "wait 1");
        for (int i = 0; i < 3; i++)
        {
            play.Do("call MissionButton.OnSkipButtonTap", "wait 0.5");
        }
        play.Do("call MissionsPopup.CloseButtonPressed", "wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("IsMultiplayerUnlocked"));
        Assert.Contains("tapToSwitchText: Tap To Switch", play.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("MultiplayerUnlockAnimationShown"));

        play.Do("call GameModeController.OnSwitchButtonTap", "wait 0.5");
        Assert.True(RacingManager.Instance.IsMultiplayer);
        Assert.Equal(6, CarFactory.Instance.GetCurrentRanking().Count());
        play.Relaunch().Do("wait 0.5");
        Assert.True(RacingManager.Instance.IsMultiplayer);
        Assert.Contains("rankText: Level 1", play.Show());
    }

    [Fact]
    public void RaceAgainstNamedComputerCarsEndsAtTheFinishWithStandings()
    {
        using var play = RaceReady();
        var cars = CarFactory.Instance.GetCurrentRanking().ToList();
        Assert.Equal(6, cars.Count);
        Assert.Single(cars, c => c.IsPlayer);
        Assert.All(cars.Where(c => !c.IsPlayer), c => Assert.False(string.IsNullOrEmpty(c.DriverName)));
        Assert.Equal(5, cars.Where(c => !c.IsPlayer).Select(c => c.DriverName).Distinct().Count());

        Drive.Start(play);
        Assert.True(Play.Find<RacingPanelHandler>().gameObject.activeSelf);
        Drive.Turns(play, 2);
        Assert.Contains("me", play.Show());

        DriveToTheEnd(play);
        var finish = Object.FindObjectOfType<RoadCreator>().ActiveRoads.Single(r => r.GetRoadType() == RoadTypes.Finish);
        Assert.True(finish.RoadCount > RacingManager.Instance.LengthOfRace);
        var roads = Object.FindObjectOfType<RoadCreator>().ActiveRoads;
        int at = roads.IndexOf(finish);
        Assert.All(roads.GetRange(at - 3, 3), r => Assert.IsType<RoadStraight>(r));
        Assert.True(GameManager.Instance.IsFinished);
        Assert.False(RacingManager.Instance.PlayerCar.IsDeath);
        Assert.Contains("GameAnalytics: progression Complete race", string.Join("\n", play.Log));
    }

    [Fact]
    public void CompletedRaceRanksTheCarsAndPaysTheRankRewardTwiceWithTheAd()
    {
        using var play = RaceReady();
        Drive.Start(play);
        DriveToTheEnd(play);
        int rank = RacingManager.Instance.PlayerCar.CurrentRank;
        var settings = GameManager.Instance.GameSettings;
        var shown = play.Show();
        Assert.Contains("rankText: 1st", shown);
        Assert.Contains("nameText: me", shown);
        Assert.Equal(settings.GetExpForRank(rank), CarUserDataManager.Instance.Experience);
        double rubies = CarUserDataManager.Instance.Currency;

        play.Do("call RaceOverPlayerResultRankingHandler.OnDoubleRewardPressed", "wait 1");
        Assert.Contains(play.Log, line => line.StartsWith("Ad: rewarded video shown"));
        Assert.Equal(2 * settings.GetExpForRank(rank), CarUserDataManager.Instance.Experience);
        Assert.Equal(rubies + settings.GetRubyForRank(rank), CarUserDataManager.Instance.Currency);
    }

    [Fact]
    public void CrashInARaceShowsHowFarItGotAndGivesOneOfEach()
    {
        using var play = RaceReady();
        Drive.Start(play);
        Drive.Turns(play, 2);
        Assert.True(Drive.Crash(play));
        play.Do("wait 2");
        int road = RacingManager.Instance.PlayerCar.RacingStats.RoadIndex;
        Assert.Contains($"header: {100 * road / RacingManager.Instance.LengthOfRace}% Completed", play.Show());
        Assert.Equal(1, CarUserDataManager.Instance.Experience);
        Assert.Equal(1, CarUserDataManager.Instance.Currency);
        Assert.Contains("GameAnalytics: progression Fail race", string.Join("\n", play.Log));
    }

    [Fact]
    public void StandingsPutFinishedCarsFirstThenTheFurthestAlong()
    {
        using var play = RaceReady();
        Drive.Start(play);
        Drive.Turns(play, 4);
        var ranking = CarFactory.Instance.GetCurrentRanking().ToList();
        for (int i = 1; i < ranking.Count; i++)
        {
            RacingStatDetails ahead = ranking[i - 1].RacingStats, behind = ranking[i].RacingStats;
            Assert.True(ahead.RoadIndex > behind.RoadIndex || ahead.RoadIndex == behind.RoadIndex
                && (ahead.RoadTriggerCount > behind.RoadTriggerCount || ahead.RoadTriggerCount == behind.RoadTriggerCount && ahead.EnterTime <= behind.EnterTime));
            Assert.Equal(i, ranking[i].CurrentRank);
        }
        DriveToTheEnd(play);
        Assert.True(CarFactory.Instance.GetCurrentRanking().First().IsPlayer);
    }

    [Fact]
    public void RankGrowsWithExperienceAndSetsTheRaceLengthAndRewards()
    {
        using var play = new Play().Start();
        var data = CarUserDataManager.Instance;
        var settings = GameManager.Instance.GameSettings;
        Assert.Equal((1, 25 + 50 / settings.MaximumRankForMaximumDifficulty), (data.CurrentRank, RacingManager.Instance.LengthOfRace));
        data.Experience = 15;
        Assert.Equal(2, data.CurrentRank);
        Assert.Equal(5f / 15f, data.GetFillRatio(), 3);
        data.Experience = 100000;
        Assert.Equal(75, RacingManager.Instance.LengthOfRace);
        Assert.Equal(settings.RankingRubyBonus.Last(), settings.GetRubyForRank(99));
        Assert.Equal(settings.RankingExpBonus.Last(), settings.GetExpForRank(99));
    }
}
