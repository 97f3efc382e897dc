// The rules a solo run's end rests on: difficulty from the score, and when a continue is offered.
using UnityEngine;
using Xunit;

public class RunRuleTests
{
    /// <summary>
    /// Evaluated on each access, so it reads whatever car CarFactory.Instance holds when the
    /// assertion runs.
    /// </summary>
    static Car Car => CarFactory.Instance.PlayerCar;

    [Fact]
    public void DifficultyRisesWithTheScoreFromSixToSixtyFive()
    {
        using var play = new Play().Start();
        var game = GameManager.Instance;
        game.Score = 6;
        Assert.Equal(0f, game.GlobalDifficulty);
        game.Score = 20;
        // The three points fit difficulty = (Score − 6) / 59, clamped to 0..1: 6 gives 0, 20 gives
        // 14/59 ≈ 0.2373 (checked to four decimals), and 90 would give about 1.42, so it must
        // clamp to 1.
        Assert.Equal(14f / 59f, game.GlobalDifficulty, 4);
        game.Score = 90;
        Assert.Equal(1f, game.GlobalDifficulty);
    }

    [Fact]
    public void NoContinueBelowTheMinimumScore()
    {
        using var play = SoloRunTests.Run();
        Assert.True(Drive.Turns(play, 9));
        Assert.True(Drive.Crash(play));
        play.Do("wait 1");

        Assert.Null(Object.FindObjectOfType<ContinuePanel>());
        // Nine turns score 9 and bring no panel, while ten turns in the next test do bring one, so
        // the minimum sits at ten.
        Assert.Contains("currentScoreText: 9", play.Show());
        Assert.True(GameManager.Instance.IsGameOver);
    }

    [Fact]
    public void DecliningTheContinueEndsTheRun()
    {
        using var play = SoloRunTests.Run();
        Assert.True(Drive.Turns(play, 10));
        Assert.True(Drive.Crash(play));
        play.Do("wait 1");
        Assert.NotNull(Play.Find<ContinuePanel>());

        play.Do("call ContinuePanel.NoThanksButtonPressed", "wait 1");
        Assert.Null(Object.FindObjectOfType<ContinuePanel>());
        Assert.True(GameManager.Instance.IsGameOver);
        play.Do("wait 4");
        Assert.True(Car.IsDeath);
        Assert.DoesNotContain("ResumeCountdown", play.Show());
    }
}
