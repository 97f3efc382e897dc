/*
 * Keeps the player's data in PlayerPrefs: rubies, best score, race experience and the rank it
 * gives, play counters, tutorial and VIP popup flags, the selected car and the race mode unlock.
 * Also holds the car list that the market and the car factory read. Whether this app run is the
 * player's first, and whether the routine VIP popup may still show, last for the app run.
 */
using System;
using System.Globalization;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Closes the generic list over CarSetup so the field has a concrete type Unity can serialize.
/// </summary>
[Serializable]
public class ReorderableCarSetupList : ReorderableList<CarSetup>
{
}

public class CarUserDataManager : MonoSingleton<CarUserDataManager>
{
    private static readonly string CurrencyKey = "Currency";
    private static readonly string HighScoreKey = "HighScore";
    private static readonly string ExperienceKey = "Experience";
    private static readonly string PlayCounterKey = "PlayCounter";
    private static readonly string InitialGameCountKey = "InitialGameCount";
    private static readonly string HasLaunchedKey = "HasLaunchedBefore";
    private static readonly string GameplayTimeKey = "GameplayTime";
    private static readonly string TutorialShownKey = "IsTutorialShown";
    private static readonly string SelectedCarIdKey = "SelectedCarId";
    private static readonly string MultiplayerUnlockedKey = "IsMultiplayerUnlocked";
    private static readonly string HasPlayedMultiplayerKey = "HasPlayedMultiplayer";
    private static readonly string WillShowVIPPopupKey = "WillShowVIPPopup";
    private static readonly string WillShowVIPMarketKey = "WillShowVIPMarket";
    private static readonly string ShowVIPPopupGameCounterKey = "ShowVIPPopupGameCounter";

    // Set once per app run, on the first Init, so scene reloads keep the answer.
    private static bool? isNewUser;
    private static bool willShowRoutineVIPPopup = true;

    public ReorderableCarSetupList carDetails;

    [SerializeField] private float defaultHighscore = 0f;

    // Rank 1 needs experienceForFirstRank points to pass; every later rank needs
    // experienceIncreasePerRank more than the one before it.
    [SerializeField] private int experienceForFirstRank = 10;
    [SerializeField] private int experienceIncreasePerRank = 5;

    public override void Init()
    {
        if (isNewUser == null)
        {
            isNewUser = PlayerPrefs.GetInt(HasLaunchedKey, 0) == 0;
            PlayerPrefs.SetInt(HasLaunchedKey, 1);
        }
    }

    public bool IsNewUser => isNewUser ?? true;

    public double Currency
    {
        get => double.Parse(PlayerPrefs.GetString(CurrencyKey, "0"), CultureInfo.InvariantCulture);
        set => PlayerPrefs.SetString(CurrencyKey, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public float DefaultHighscore => defaultHighscore;

    public float HighScore => PlayerPrefs.GetFloat(HighScoreKey, defaultHighscore);

    public bool AddNewScore(int score)
    {
        if (score <= HighScore)
        {
            return false;
        }
        PlayerPrefs.SetFloat(HighScoreKey, score);
        return true;
    }

    public int Experience
    {
        get => PlayerPrefs.GetInt(ExperienceKey, 0);
        set => PlayerPrefs.SetInt(ExperienceKey, value);
    }

    public int CurrentRank => GetRankProgress(out _, out _);

    // How far the experience has gone inside the current rank, 0..1.
    public float GetFillRatio()
    {
        GetRankProgress(out int rankStart, out int rankLength);
        return (Experience - rankStart) / (float)rankLength;
    }

    private int GetRankProgress(out int rankStart, out int rankLength)
    {
        int experience = Experience;
        int rank = 1;
        rankStart = 0;
        rankLength = Mathf.Max(1, experienceForFirstRank);
        while (experience >= rankStart + rankLength)
        {
            rankStart += rankLength;
            rankLength = Mathf.Max(1, rankLength + experienceIncreasePerRank);
            rank++;
        }
        return rank;
    }

    public int PlayCounter
    {
        get => PlayerPrefs.GetInt(PlayCounterKey, 0);
        set => PlayerPrefs.SetInt(PlayCounterKey, value);
    }

    public int InitialGameCount
    {
        get => PlayerPrefs.GetInt(InitialGameCountKey, 0);
        set => PlayerPrefs.SetInt(InitialGameCountKey, value);
    }

    public float GameplayTime
    {
        get => PlayerPrefs.GetFloat(GameplayTimeKey, 0f);
        set => PlayerPrefs.SetFloat(GameplayTimeKey, value);
    }

    public bool IsTutorialShown
    {
        get => GetBool(TutorialShownKey, false);
        set => SetBool(TutorialShownKey, value);
    }

    // With nothing kept yet, the first car of the list is selected.
    public int SelectedCarId
    {
        get => PlayerPrefs.GetInt(SelectedCarIdKey, carDetails.List.Count > 0 ? carDetails.List[0].Id : 0);
        set => PlayerPrefs.SetInt(SelectedCarIdKey, value);
    }

    public bool IsMultiplayerUnlocked
    {
        get => GetBool(MultiplayerUnlockedKey, false);
        set => SetBool(MultiplayerUnlockedKey, value);
    }

    public bool HasPlayedMultiplayer
    {
        get => GetBool(HasPlayedMultiplayerKey, false);
        set => SetBool(HasPlayedMultiplayerKey, value);
    }

    public bool WillShowVIPPopup
    {
        get => GetBool(WillShowVIPPopupKey, true);
        set => SetBool(WillShowVIPPopupKey, value);
    }

    public bool WillShowRoutineVIPPopup
    {
        get => willShowRoutineVIPPopup;
        set => willShowRoutineVIPPopup = value;
    }

    public bool WillShowVIPMarket
    {
        get => GetBool(WillShowVIPMarketKey, false);
        set => SetBool(WillShowVIPMarketKey, value);
    }

    public int ShowVIPPopupGameCounter
    {
        get => PlayerPrefs.GetInt(ShowVIPPopupGameCounterKey, 0);
        set => PlayerPrefs.SetInt(ShowVIPPopupGameCounterKey, value);
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
