/*
 * Singleton holding the leaderboard ids for both platforms and a login flag. Its Init override
 * calls AuthenticateUser.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using JetBrains.Annotations;

public class GameCenterManager : GarnoNo.MonoSingleton<GameCenterManager>
{
  public bool IsLoginSuccessful { get; set; }

  public string LeaderboardIdIOS = "slingbestscores";
  public string LeaderboardIdAndroid = "ANDROID_LEADERBOARD_ID";

  private string leaderboardId
  {
    get
    {
      // The iOS id is not used by this getter.
      return LeaderboardIdAndroid;
    }
  }

  public override void Init()
  {
    AuthenticateUser();
  }

  private void AuthenticateUser()
  {
    Social.localUser.Authenticate(success => IsLoginSuccessful = success);
  }

  public void PostScoreOnLeaderBoard(int myScore)
  {
    Social.ReportScore(myScore, leaderboardId, success => { });
  }

  public void ShowLeaderboard()
  {
    Social.ShowLeaderboardUI();
  }
}
