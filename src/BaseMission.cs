/*
 * One mission: its goal type, target and description, with its progress, completion and skip
 * kept in PlayerPrefs under its place in the mission list (set by MissionsManager). Counted goals
 * add each report, best-value goals keep the highest, and the race-rank goal keeps the best
 * place, reached when it is at the target place or better.
 */
using System;
using UnityEngine;

[Serializable]
public class BaseMission
{
    public MissionsType Type;
    public int Target;
    public string Description;

    [NonSerialized] private int index;

    public void SetIndex(int missionIndex)
    {
        index = missionIndex;
    }

    public int Progress
    {
        get => PlayerPrefs.GetInt($"Mission{index}Progress", 0);
        private set => PlayerPrefs.SetInt($"Mission{index}Progress", value);
    }

    public bool IsCompleted
    {
        get => PlayerPrefs.GetInt($"Mission{index}Completed", 0) == 1;
        private set => PlayerPrefs.SetInt($"Mission{index}Completed", value ? 1 : 0);
    }

    public bool IsSkipped
    {
        get => PlayerPrefs.GetInt($"Mission{index}Skipped", 0) == 1;
        set => PlayerPrefs.SetInt($"Mission{index}Skipped", value ? 1 : 0);
    }

    public string ProgressText
    {
        get
        {
            if (Type == MissionsType.MultiplayerCompleteRank)
            {
                return CompletionCheck() ? "1/1" : "0/1";
            }
            return $"{Mathf.Min(Progress, Target)}/{Target}";
        }
    }

    public void Report(int value)
    {
        switch (Type)
        {
            case MissionsType.TotalPerfects:
            case MissionsType.TimesEnteredFever:
            case MissionsType.Crashes:
            case MissionsType.RubiesCollected:
                Progress += value;
                break;
            case MissionsType.MultiplayerCompleteRank:
                Progress = Progress == 0 ? value : Mathf.Min(Progress, value);
                break;
            default:
                Progress = Mathf.Max(Progress, value);
                break;
        }
    }

    public bool CompletionCheck()
    {
        if (IsCompleted)
        {
            return true;
        }
        if (Type == MissionsType.MultiplayerCompleteRank)
        {
            return Progress > 0 && Progress <= Target;
        }
        return Progress >= Target;
    }

    public void CompleteMission()
    {
        if (IsCompleted)
        {
            return;
        }
        IsCompleted = true;
        MissionsManager.Instance.MissionCompleted();
    }
}
