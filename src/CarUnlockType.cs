/// <summary>
/// Car unlock routes: VideoWatch is zero, Default four and VIP five.
/// </summary>
public enum CarUnlockType
{
    VideoWatch,
    WithRubies,
    DailyReward,
    LikeSocial,
    Default,
    VIP
}
