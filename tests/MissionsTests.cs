using UnityEngine;
using Xunit;

// Missions from play: only the active one counts, a run's score counts within that run, and it
// completes when the game that reaches it ends.
public class MissionsTests
{
    static void Run(Play play, int turns)
    {
        Drive.Start(play);
        Drive.Turns(play, turns);
        Drive.Crash(play);
        play.Do("wait 1");
    }

    [Fact]
    public void ScoreMissionCountsEachRunAloneAndCompletesAtTheEndOfTheGameThatReachesIt()
    {
        using var play = Play.FirstStart();

        Run(play, 3);
        Assert.Equal(0, PlayerPrefs.GetInt("Mission0Completed"));
        Assert.Equal(0, PlayerPrefs.GetInt("Mission1Progress"));
        play.Do("call EndGameScript.RetryButtonPressed", "wait 1");
        Run(play, 3);
        Assert.Equal(0, PlayerPrefs.GetInt("Mission0Completed"));
        Assert.Equal(3, PlayerPrefs.GetInt("Mission0Progress"));

        play.Do("call EndGameScript.RetryButtonPressed", "wait 1");
        Run(play, 5);
        Assert.Equal(1, PlayerPrefs.GetInt("Mission0Completed"));
        play.Relaunch().Do("call MenuButtons.OnMissionsButtonTap", "wait 1");
        Assert.Equal(1, MissionsManager.Instance.ActiveMission);
        Assert.Contains("progressText: 0/10", play.Show());
    }
}
