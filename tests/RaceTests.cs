// Jobs 9-11: switching to race mode, a race against computer cars and its results, and the rules
// they rest on (standings, finish placement, race length, rank rewards, experience to rank).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests
{
    static Car Car => CarFactory.Instance.PlayerCar;
    static GameSettings Settings => GameManager.Instance.GameSettings;
    static RoadCreator Roads => UnityEngine.Object.FindObjectOfType<RoadCreator>();
    static double Rubies => CarUserDataManager.Instance.Currency;
    static readonly string[] Ordinals = { "1st", "2nd", "3rd", "4th", "5th", "6th" };

    // A player who has unlocked race mode and kept it on starts the app and answers the consent.
    static Play RaceMenu(Action keep = null, bool tutorialSeen = true)
    {
        return Play.FirstStart(() =>
        {
            PlayerPrefs.SetInt("IsMultiplayerUnlocked", 1);
            PlayerPrefs.SetInt("MultiplayerConfigKey", 1);
            keep?.Invoke();
        }, tutorialSeen);
    }

    // The same, tapped into the race.
    static Play Race(Action keep = null)
    {
        var play = RaceMenu(keep);
        Drive.Start(play);
        return play;
    }

    static RoadObject Finish => Roads.ActiveRoads.FirstOrDefault(r => r is RoadFinish);

    // Drives round every turn until only straights lie between the car and the finish road.
    static void DriveToFinish(Play play)
    {
        while (Finish == null || Roads.ActiveRoads.Any(r => r.Pin != null && r.RoadCount > Car.LastEnteredRoad.RoadCount && r.RoadCount < Finish.RoadCount))
        {
            Assert.True(Drive.Turns(play, 1));
        }
    }

    static List<Car> Rivals() => UnityEngine.Object.FindObjectsOfType<Car>().Where(c => !c.IsPlayer).ToList();

    static string Text(Component row, string field) => ((TMPro.TMP_Text)SceneWiring.Get(row, field)).text;

    // ---- Jobs

    [Fact]
    public void RaceModeUnlocksWithTheThirdMissionThenTheButtonSwitchesAndIsKept()
    {
        using var play = Play.FirstStart(() =>
        {
            PlayerPrefs.SetInt("Mission0Completed", 1);
            PlayerPrefs.SetInt("Mission1Completed", 1);
            PlayerPrefs.SetString("Currency", "100");
        }).Do("wait 1");
        var mode = Play.Find<GameModeController>();
        var hint = (TMPro.TMP_Text)SceneWiring.Get(mode, "tapToSwitchText");

        play.Do("call GameModeController.OnSwitchButtonTap", "wait 0.1");
        Assert.NotEqual(0f, hint.transform.localEulerAngles.z);
        Assert.False(RacingManager.Instance.IsMultiplayer);
        Assert.Equal("Complete 3 Challenges", hint.text);

        play.Do("call MenuButtons.OnMissionsButtonTap", "wait 1", "call MissionButton.OnSkipButtonTap", "call MissionsPopup.CloseButtonPressed", "wait 1");
        Assert.True(CarUserDataManager.Instance.IsMultiplayerUnlocked);
        Assert.Equal("Tap To Switch", hint.text);
        Assert.True(((GameObject)SceneWiring.Get(SceneWiring.Get(mode, "buttonItem"), "notificationIcon")).activeSelf);

        play.Do("call GameModeController.OnSwitchButtonTap", "wait 0.5");
        Assert.True(RacingManager.Instance.IsMultiplayer);
        Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<Car>().Length);
        Assert.Contains("rankText: Level 1", play.Show());

        // Kept: the next run starts in race mode and the unlock does not play again over it.
        play.Relaunch().Do("wait 2");
        Assert.True(RacingManager.Instance.IsMultiplayer);
        Assert.True(((GameObject)SceneWiring.Get(Play.Find<GameModeController>(), "multiplayerContainer")).activeSelf);
        play.Do("call GameModeController.OnSwitchButtonTap", "wait 0.5");
        Assert.False(RacingManager.Instance.IsMultiplayer);
        Assert.Equal(0, PlayerPrefs.GetInt("MultiplayerConfigKey"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Car>());
    }

    [Fact]
    public void RaceAgainstNamedComputerCarsShowsStandingsAndEndsPastTheFinishRoad()
    {
        // The names differ in more than their random letter case, whatever the draw.
        foreach (var seed in new[] { 2, 3, 4 })
        {
            using var menu = RaceMenu(() => UnityEngine.Random.InitState(seed));
            Assert.Equal(5, Rivals().Select(c => c.DriverName.ToLowerInvariant()).Distinct().Count());
        }
        using var play = Race();
        var rivals = Rivals();
        Assert.Equal(5, rivals.Count);
        Assert.All(rivals, c => Assert.Contains(NameHelper.AllNames, n => n.Equals(c.DriverName, StringComparison.OrdinalIgnoreCase)));
        Assert.True(Play.Find<RacingPanelHandler>().gameObject.activeSelf);

        DriveToFinish(play);
        var top = Play.Find<RacingPanelHandler>().GetComponentsInChildren<RankingIndicatorHandler>();
        var leaders = CarFactory.Instance.GetCurrentRanking().Take(3).Select(c => c.IsPlayer ? "me" : c.DriverName.Length > 6 ? c.DriverName.Substring(0, 5) + "..." : c.DriverName);
        Assert.Equal(leaders, top.Select(r => Text(r, "nameText")));
        Assert.Equal(RacingManager.Instance.LengthOfRace + 4, Finish.RoadCount);

        play.WaitFor(() => GameManager.Instance.IsFinished, 10);
        Assert.Equal(Finish.RoadCount, Car.RacingStats.RoadIndex);
        Assert.Equal(RigidbodyType2D.Static, Car.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(6, GameManager.Instance.FinalRaceResults.Count);
        play.Do("wait 1");
        Assert.True(Play.Find<RaceCompletedPanelHandler>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void FinishedRaceListsEveryCarByRankAndGivesTheRankRewardTwiceWithAnAd()
    {
        using var play = Race();
        Assert.True(Drive.Turns(play, 2));
        int player = Array.IndexOf(UnityEngine.Object.FindObjectsOfType<Car>(), Car) + 1;
        play.Do($"call Car#{player}.StopCar", "wait 4");

        var results = GameManager.Instance.FinalRaceResults;
        int rank = results.IndexOf(Car);
        var rows = UnityEngine.Object.FindObjectsOfType<RaceOverResultRankingHandler>();
        Assert.Equal(results.Where(c => !c.IsPlayer).Select(c => c.DriverName), rows.Select(r => Text(r, "nameText")));
        Assert.Equal(Ordinals.Where((_, i) => i != rank), rows.Select(r => Text(r, "rankText")));
        var mine = Play.Find<RaceOverPlayerResultRankingHandler>();
        Assert.Equal(Ordinals[rank], Text(mine, "rankText"));
        int exp = Settings.GetExpForRank(rank), rubies = Settings.GetRubyForRank(rank);
        Assert.Equal($"+{exp} xp", Text(mine, "expRewardText"));
        Assert.Equal(exp, CarUserDataManager.Instance.Experience);
        Assert.Equal(rubies, Rubies);

        play.Do("call RaceOverPlayerResultRankingHandler.OnDoubleRewardPressed", "wait 1");
        Assert.Equal(2 * exp, CarUserDataManager.Instance.Experience);
        Assert.Equal(2 * rubies, Rubies);
    }

    [Fact]
    public void CrashInARaceShowsThePartDoneAndGivesOneExperienceAndOneRuby()
    {
        using var play = Race();
        Assert.True(Drive.Turns(play, 2));
        Assert.True(Drive.Crash(play));
        play.Do("wait 2");

        int done = 100 * Car.RacingStats.RoadIndex / RacingManager.Instance.LengthOfRace;
        Assert.Contains($"header: {done}% Completed", play.Show());
        Assert.False(Play.Find<RaceFailedPanelHandler>() == null);
        Assert.Null(UnityEngine.Object.FindObjectOfType<RubyBonusButton>());
        Assert.Equal(1, CarUserDataManager.Instance.Experience);
        Assert.Equal(1, Rubies);
    }

    // ---- Rules

    // A new player's first race: only the player's car teaches the turn, and time runs at its normal
    // step after it.
    [Fact]
    public void OnlyThePlayersCarStopsTimeForTheTutorial()
    {
        using var play = RaceMenu(tutorialSeen: false);
        float step = Time.fixedDeltaTime;
        Drive.Start(play);
        play.WaitFor(() => Time.timeScale == 0f, 10);
        play.Do("press", "wait 0.1");
        play.WaitFor(() => Time.timeScale == 0f, 10);
        Assert.Contains("releaseStep", play.Show());
        play.Do("release", "wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(step, Time.fixedDeltaTime);
    }

    // A computer car holds round each turn until it reaches the turn's release guide.
    [Fact]
    public void ComputerCarsLetGoOnlyPastTheReleaseGuide()
    {
        using var play = Race();
        var rivals = Rivals();
        var holding = rivals.ToDictionary(c => c, c => false);
        var seen = rivals.ToDictionary(c => c, c => false);
        int releases = 0;
        for (float t = 0; t < 12; t += EngineLoop.FrameTime)
        {
            play.Do("wait 0.0167");
            foreach (var car in holding.Keys.Where(c => !c.IsDeath).ToList())
            {
                bool hold = car.Driver.IsFlinging;
                seen[car] |= hold && car.DetectAIReleaseGuide();
                if (holding[car] && !hold)
                {
                    Assert.True(seen[car]);
                    seen[car] = false;
                    releases++;
                }
                holding[car] = hold;
            }
        }
        Assert.True(releases > 10);
    }

    // Sets a car down at a point of the road, standing, so its triggers there report to the standings.
    static void Put(Play play, Car car, Transform at)
    {
        car.transform.position = at.position;
        car.transform.rotation = at.rotation;
        var body = car.GetComponent<Rigidbody2D>();
        body.position = at.position;
        body.velocity = Vector2.zero;
        play.Do("wait 0.05");
    }

    // Finished cars lead in the order they finished; the others follow by road, then past the
    // road's index point (a back turn's lies inside the road), then by who got there first. The
    // long race of a high rank has back turns.
    [Fact]
    public void StandingsPutFinishedCarsFirstInFinishingOrderThenTheFurthestAndTheEarliest()
    {
        using var play = Race(() => PlayerPrefs.SetInt("Experience", 5000));
        while (Finish == null || Roads.ActiveRoads.Last() is RoadFinish)
        {
            Roads.CheckToCreateNewRoad(Roads.ActiveRoads.Last());
        }
        var rivals = Rivals().OrderBy(c => c.RaceIndex).ToList();
        var loop = Roads.ActiveRoads.First(r => r is RoadBackTurn);
        var straight = Roads.ActiveRoads.First(r => r is RoadStraight && r.RoadCount > loop.RoadCount);
        var after = Roads.ActiveRoads.First(r => r.RoadCount > Finish.RoadCount);

        Put(play, rivals[3], Finish.transform);
        Put(play, rivals[1], after.transform);
        Put(play, rivals[4], loop.transform);
        Put(play, rivals[2], loop.transform.Find("IndexPoint"));
        Put(play, rivals[0], loop.transform);
        Put(play, Car, straight.transform);

        var expected = new[] { rivals[3], rivals[1], Car, rivals[2], rivals[4], rivals[0] };
        Assert.Equal(expected, CarFactory.Instance.GetCurrentRanking());
        Assert.Equal(Enumerable.Range(0, 6), expected.Select(c => c.CurrentRank));
    }

    // Three straights and then the finish, once the track is longer than the race; none in solo play.
    [Theory]
    [InlineData(true, 0, 27)]
    [InlineData(false, 0, 27)]
    public void TheFinishFollowsThreeStraightsOnceTheTrackPassesTheRaceLength(bool race, int experience, int length)
    {
        using var play = new Play();
        PlayerPrefs.SetInt("IsMultiplayerUnlocked", 1);
        PlayerPrefs.SetInt("MultiplayerConfigKey", race ? 1 : 0);
        PlayerPrefs.SetInt("Experience", experience);
        play.Start();
        Assert.Equal(length, RacingManager.Instance.LengthOfRace);
        var types = new SortedDictionary<int, RoadTypes>();
        while (types.Count < length + 20)
        {
            foreach (var road in Roads.ActiveRoads)
            {
                types[road.RoadCount] = road.GetRoadType();
            }
            Roads.CheckToCreateNewRoad(Roads.ActiveRoads.Last());
        }
        if (!race)
        {
            Assert.DoesNotContain(RoadTypes.Finish, types.Values);
            return;
        }
        Assert.Equal(length + 4, Assert.Single(types, t => t.Value == RoadTypes.Finish).Key);
        Assert.All(types.Where(t => t.Key > length && t.Key != length + 4), t => Assert.Equal(RoadTypes.Straight, t.Value));
    }

    // The first level takes 10 experience, each next one 5 more; the menu shows the level and how far it is filled.
    [Theory]
    [InlineData(9, 1, 0.9f)]
    [InlineData(10, 2, 0f)]
    public void ExperienceGivesTheLevelAndItsFill(int experience, int level, float fill)
    {
        using var play = RaceMenu(() => PlayerPrefs.SetInt("Experience", experience));
        Assert.Contains($"rankText: Level {level}", play.Show());
        Assert.Equal(fill, ((Image)SceneWiring.Get(Play.Find<GameModeController>(), "rankFill")).fillAmount, 3);
    }
}
