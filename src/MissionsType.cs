/// <summary>
/// Mission goal kinds, from Score at zero to MultiplayerLevel at nine.
/// </summary>
public enum MissionsType
{
    Score,
    TotalPerfects,
    MaxConsecPerfectCount,
    ConsecInitialPerfects,
    TimesEnteredFever,
    Crashes,
    RubiesCollected,
    ReachScoreWOPerfects,
    MultiplayerCompleteRank,
    MultiplayerLevel
}
