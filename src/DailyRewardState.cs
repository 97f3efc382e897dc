/*
 * State of one daily reward button, passed to its Animator as an int: Waiting 0, Ready 1, Claimed 2.
 */
public enum DailyRewardState
{
    Waiting,
    Ready,
    Claimed
}
