/*
 * Runs the mission list. Missions are done in order: the active one is the first not completed,
 * and only it takes the reports from play. Score and initial perfects count within one run and
 * start again at the next game; the race level is read from the player's rank. At the end of a
 * game the active mission is completed when reached. Once enough missions are done, race mode
 * unlocks and the mode button plays its unlock animation once, at once if the menu is showing,
 * otherwise when the next menu opens. The active mission can be skipped for rubies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Closes the generic list over BaseMission so the field has a concrete type Unity can serialize.
/// </summary>
[Serializable]
public class ReorderableMissionList : ReorderableList<BaseMission>
{
}

public class MissionsManager : MonoSingleton<MissionsManager>
{
    private static readonly string SkippedMissionCountKey = "SkippedMissionCount";
    private static readonly string UnlockAnimationShownKey = "MultiplayerUnlockAnimationShown";

    public ReorderableMissionList Missions;

    public UnityAction OnMissionsUpdate;

    // Wait after the scene starts before a pending unlock animation plays, so the menu buttons
    // have slid in.
    [SerializeField] private float unlockAnimationDelay = 1f;

    private readonly Dictionary<MissionsType, int> runCounts = new Dictionary<MissionsType, int>();

    private GameSettings settings => GameManager.Instance.GameSettings;

    public override void Init()
    {
        for (int i = 0; i < Missions.List.Count; i++)
        {
            Missions.List[i].SetIndex(i);
        }
        EventReport(MissionsType.MultiplayerLevel, CarUserDataManager.Instance.CurrentRank);
    }

    private void Start()
    {
        StartCoroutine(PendingUnlockAnimationRoutine());
    }

    public int ActiveMission
    {
        get
        {
            int index = 0;
            while (index < Missions.List.Count && Missions.List[index].IsCompleted)
            {
                index++;
            }
            return index;
        }
    }

    public bool IsActive(int index)
    {
        return index == ActiveMission;
    }

    public int SkippedMissionCount
    {
        get => PlayerPrefs.GetInt(SkippedMissionCountKey, 0);
        private set => PlayerPrefs.SetInt(SkippedMissionCountKey, value);
    }

    public int SkipPrice => settings.BaseSkipPrice + settings.IncrementalSkipPrice * SkippedMissionCount;

    public void EventReport(MissionsType type, int value)
    {
        if (type == MissionsType.Score || type == MissionsType.ConsecInitialPerfects)
        {
            runCounts.TryGetValue(type, out int runCount);
            value += runCount;
            runCounts[type] = value;
        }

        int active = ActiveMission;
        if (active < Missions.List.Count && Missions.List[active].Type == type)
        {
            Missions.List[active].Report(value);
        }
    }

    public void CheckMissionCompleted()
    {
        EventReport(MissionsType.MultiplayerLevel, CarUserDataManager.Instance.CurrentRank);
        int active = ActiveMission;
        if (active < Missions.List.Count && Missions.List[active].CompletionCheck())
        {
            Missions.List[active].CompleteMission();
        }
        runCounts.Clear();
    }

    public bool SkipActiveMission()
    {
        int active = ActiveMission;
        if (active >= Missions.List.Count || !GameManager.Instance.SpendCurrency(SkipPrice))
        {
            return false;
        }
        SkippedMissionCount++;
        Missions.List[active].IsSkipped = true;
        Missions.List[active].CompleteMission();
        return true;
    }

    // Called by BaseMission.CompleteMission.
    public void MissionCompleted()
    {
        var userData = CarUserDataManager.Instance;
        if (!userData.IsMultiplayerUnlocked && ActiveMission >= settings.MissionCountToUnlockMultiplayerMode)
        {
            userData.IsMultiplayerUnlocked = true;
            TryPlayUnlockAnimation();
        }
        OnMissionsUpdate?.Invoke();
    }

    private IEnumerator PendingUnlockAnimationRoutine()
    {
        yield return new WaitForSeconds(unlockAnimationDelay);
        TryPlayUnlockAnimation();
    }

    // Plays only while the menu shows (its mode button is active and no game has begun).
    private void TryPlayUnlockAnimation()
    {
        if (!CarUserDataManager.Instance.IsMultiplayerUnlocked || PlayerPrefs.GetInt(UnlockAnimationShownKey, 0) == 1)
        {
            return;
        }
        var gameModeController = FindObjectOfType<GameModeController>();
        if (gameModeController == null || GameManager.Instance.IsStarted || GameManager.Instance.IsStartAnimationPlaying)
        {
            return;
        }
        PlayerPrefs.SetInt(UnlockAnimationShownKey, 1);
        gameModeController.StartCoroutine(gameModeController.UnlockWithAnimation());
    }
}
