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
  }

  public void PostScoreOnLeaderBoard(int myScore)
  {
  }

  public void ShowLeaderboard()
  {
   
  }
}
