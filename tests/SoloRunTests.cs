// Jobs 1-8: a solo run played through the screen and the end panel's buttons.
using System;
using System.Linq;
using GarnoNo;
using UnityEngine;
using Xunit;

public class SoloRunTests
{
    // A player who has seen the tutorial starts the app, answers the consent and taps to start.
    internal static Play Run(Action keep = null)
    {
        // The returned Play is not disposed here; each caller owns it through a using declaration.
        var play = Play.FirstStart(keep);
        Drive.Start(play);
        return play;
    }

    /// <summary>
    /// Expression-bodied, so after Relaunch or a retry it yields the car that exists at that
    /// moment.
    /// </summary>
    static Car Car => CarFactory.Instance.PlayerCar;

    [Fact]
    public void SoloRunScoresEachTurnEndsAtAWallAndKeepsTheBest()
    {
        using var play = Run();
        // No HighScoreLine exists before a best is kept; after the relaunch with a best of 3, one
        // must.
        Assert.Null(UnityEngine.Object.FindObjectOfType<HighScoreLine>());

        Assert.True(Drive.Turns(play, 3));
        // The camera has to stay within 5 units of the car after the turns, so it follows the car.
        Assert.True(Vector2.Distance(Camera.main.transform.position, Car.transform.position) < 5f);
        Assert.True(Drive.Crash(play));
        play.Do("wait 1");

        var shown = play.Show();
        Assert.Contains("currentScoreText: 3", shown);
        Assert.Contains("bestScoreText: 3", shown);
        Assert.Equal(3f, CarUserDataManager.Instance.HighScore);

        // The best of 3 must survive the relaunch: the line is expected within 5 units of the
        // pivot of the road whose RoadIndexText shows 4, one past the best.
        play.Relaunch().Do("wait 1");
        var line = Play.Find<HighScoreLine>();
        var fourth = UnityEngine.Object.FindObjectOfType<RoadCreator>().ActiveRoads.First(r => r.transform.Find("RoadIndexText")?.GetComponent<PointIndexText>().Index == 4);
        Assert.True(Vector2.Distance(line.transform.position, fourth.GetPivotPoint().position) < 5f);
    }

    /// <summary>
    /// Checks the PerfectRoad sprite of the last entry in ActiveRoads.
    /// </summary>
    static bool PerfectRoadShown() =>
        UnityEngine.Object.FindObjectOfType<RoadCreator>().ActiveRoads.Last().transform.Find("PerfectRoad").GetComponent<SpriteRenderer>().enabled;

    [Fact]
    public void ThirdPerfectTurnStartsFeverAndAFailedTurnEndsIt()
    {
        using var play = Run();
        Assert.True(Drive.Turns(play, 2));
        // Two perfect turns are one short, because fever needs a streak of 3.
        Assert.False(RacingManager.Instance.IsFeverMode);

        Assert.True(Drive.Turns(play, 1));
        play.Do("wait 0.6");
        Assert.True(RacingManager.Instance.IsFeverMode);
        Assert.Equal(3, Car.PerfectStreak);
        Assert.Same(Car.CarDetails.PerfectImage, Car.GetComponent<SpriteRenderer>().sprite);
        Assert.True(PerfectRoadShown());
        Assert.Equal(GameManager.Instance.GameSettings.RoadLevelColors.List[0].BackgroundColor, Car.CurrentTrailColor);

        // One sloppy turn is enough to drop the streak to 0 and undo each fever change checked
        // above.
        Assert.True(Drive.Sloppy(play));
        play.Do("wait 0.6");
        Assert.False(RacingManager.Instance.IsFeverMode);
        Assert.Equal(0, Car.PerfectStreak);
        Assert.Same(Car.CarDetails.Image, Car.GetComponent<SpriteRenderer>().sprite);
        Assert.False(PerfectRoadShown());
    }

    // The rubies lie on the boost corridor of the first level change; the car is in fever there.
    // (The VIP factor is left out: the store stand-in's receipts never validate, see the report.)
    [Fact]
    public void RubiesOnTheRoadRaiseTheCurrencyTwiceInFever()
    {
        using var play = Run();
        Assert.True(Drive.Turns(play, 16));
        // Counted once, after 16 turns. Each ruby is worth 2 in fever, so with 24 rubies, for
        // example, the currency must reach 48 by the end road, and each pickup shows +2.
        int rubies = UnityEngine.Object.FindObjectsOfType<RubyItem>().Length;
        Assert.True(rubies > 0);
        Assert.True(RacingManager.Instance.IsFeverMode);

        play.WaitFor(() => Car.LastEnteredRoad.IsLevelChangerEnd, 20);

        Assert.Equal(2 * rubies, CarUserDataManager.Instance.Currency);
        Assert.Contains($"valueText: {2 * rubies}", play.Show());
        Assert.Contains("CollectedAmount: +2", play.Show());
    }

    [Fact]
    public void LevelChangeBoostsZoomsAndRecoloursTheRoad()
    {
        using var play = Run();
        var levels = GameManager.Instance.GameSettings.RoadLevelColors.List;
        Assert.True(Drive.Turns(play, 16));

        // Sixteen turns leave the car short of the first level change, and the wait lets it drive
        // onto the begin road.
        play.WaitFor(() => Car.LastEnteredRoad.IsLevelChangerBegin, 20);
        play.Do("wait 0.5");
        Assert.True(Camera.main.orthographicSize > 9f);
        Assert.True(Play.Find<SpeedParticle>().GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains("PERFECT!", play.Show());

        play.WaitFor(() => Car.LastEnteredRoad.IsLevelChangerMid, 20);
        play.Do("wait 1.1");
        Assert.False(Play.Find<SpeedParticle>().GetComponent<ParticleSystem>().isPlaying);
        // Only the hue is compared, to two decimals, so the camera background may differ from
        // level 1's colour in saturation or value.
        Assert.Equal(new ColorHSV(levels[1].BackgroundColor).h, new ColorHSV(Camera.main.backgroundColor).h, 2);

        play.WaitFor(() => Car.LastEnteredRoad.IsLevelChangerEnd, 20);
        play.Do("wait 1.1");
        // By the end road the zoom is back at 8.5, and two further turns show that steering still
        // works.
        Assert.Equal(8.5f, Camera.main.orthographicSize, 2);
        Assert.True(Drive.Turns(play, 2));
    }

    [Fact]
    public void FirstTurnOfANewPlayerTeachesTapHoldAndRelease()
    {
        using var play = Play.FirstStart(tutorialSeen: false);
        Drive.Start(play);
        // The tutorial pauses the game by setting timeScale to 0 at each step, and the press and
        // the release each resume it.
        play.WaitFor(() => Time.timeScale == 0f, 20);
        Assert.Contains("tapAndHoldStep", play.Show());

        play.Do("press", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        play.WaitFor(() => Time.timeScale == 0f, 20);
        Assert.Contains("releaseStep", play.Show());

        play.Do("release", "wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        // Finishing the tutorial stores IsTutorialShown as 1, removes the Tutorial object and
        // counts the taught turn as score 1.
        Assert.Equal(1, PlayerPrefs.GetInt("IsTutorialShown"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<Tutorial>());
        Assert.Equal(1, GameManager.Instance.Score);
        Assert.True(Drive.Turns(play, 1));
    }

    [Fact]
    public void ContinueAfterACrashRevivesTheCarOnTheNextStraightOncePerRun()
    {
        using var play = Run();
        Assert.True(Drive.Turns(play, 10));
        Assert.True(Drive.Crash(play));
        play.Do("wait 1");
        Assert.Equal(10, GameManager.Instance.Score);
        var crashRoad = Car.LastEnteredRoad;

        // The car is placed on a straight other than the crash road and stays dead during the
        // countdown, which steps from 3 to 2 in a second and is over after another two.
        play.Do("call ContinuePanel.ContinueButtonPressed", "wait 0.5");
        Assert.Contains("ResumeCountdown: 3", play.Show());
        Assert.Equal(RoadTypes.Straight, Car.LastEnteredRoad.GetRoadType());
        Assert.NotSame(crashRoad, Car.LastEnteredRoad);
        Assert.True(Car.IsDeath);
        play.Do("wait 1");
        Assert.Contains("ResumeCountdown: 2", play.Show());
        play.Do("wait 2");
        Assert.False(Car.IsDeath);

        Assert.True(Drive.Turns(play, 1));
        // A second crash in the same run, with the score past ten, brings no ContinuePanel, so a
        // continue is offered once per run.
        Assert.True(Drive.Crash(play));
        play.Do("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<ContinuePanel>());
        Assert.Contains("currentScoreText: 12", play.Show());
    }

    [Fact]
    public void RetryReloadsTheSceneAndKeepsTheBest()
    {
        using var play = Run();
        Assert.True(Drive.Turns(play, 2));
        Assert.True(Drive.Crash(play));
        // Retry reloads the scene to the start menu with a score of 0, yet the best of 2 is kept.
        play.Do("wait 1", "call EndGameScript.RetryButtonPressed", "wait 1");

        Assert.Equal(0, GameManager.Instance.Score);
        Assert.False(GameManager.Instance.IsStarted);
        Assert.NotNull(Play.Find<StartMenu>());
        Assert.Equal(2f, CarUserDataManager.Instance.HighScore);
        Drive.Start(play);
        Assert.True(Drive.Turns(play, 1));
    }

    [Fact]
    public void RubyBonusAfterEnoughPlaysGivesRubiesForAnAd()
    {
        using var play = Run();
        int plays = GameManager.Instance.GameSettings.BonusRubyButtonShowPlayAmount;
        // Crashes without a turn, plays − 1 times, each with no RubyBonusButton. With plays = 3,
        // for example, runs 1 and 2 show none and the third crash does.
        for (int run = 1; run < plays; run++)
        {
            Assert.True(Drive.Crash(play));
            play.Do("wait 1");
            Assert.Null(UnityEngine.Object.FindObjectOfType<RubyBonusButton>());
            play.Do("call EndGameScript.RetryButtonPressed", "wait 1");
            Drive.Start(play);
        }
        Assert.True(Drive.Crash(play));
        play.Do("wait 1", "call RubyBonusButton.OnTap", "wait 1");

        // Tapping the button adds BonusRubyButtonIncrease to a currency that started at zero, and
        // resets PlayCounter to 0.
        Assert.Equal(GameManager.Instance.GameSettings.BonusRubyButtonIncrease, CarUserDataManager.Instance.Currency);
        Assert.Equal(0, CarUserDataManager.Instance.PlayCounter);
    }
}
