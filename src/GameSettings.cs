/*
 * Holds the game's tunable values as a ScriptableObject asset: camera sizes, prices, colours,
 * continue and mission settings, review timing and race rewards. Other scripts read it through
 * GameManager.GameSettings. The two lookup methods turn a race rank into ruby and experience
 * rewards.
 */
using System;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Closes the generic list over RoadLevelDetails so the field has a concrete type Unity can
/// serialize.
/// </summary>
[Serializable]
public class ReorderableListLevel : ReorderableList<RoadLevelDetails>
{
}

[Serializable]
public class GameSettings : ScriptableObject
{
	public float[] PerfectCamSizes;

	[Header("Miscellaneous")]
	public float PerfectDistanceThreshold = 1;

	public float PerfectEndPointDistance = 1;

	public float NormalCamSize = 5;

	/// <summary>
	/// Solo runs that end below this score get no continue offer.
	/// </summary>
	public int MinimumScoreForContinue = 10;

	public float LevelUpTransitionCorrectionSpeed = 10;

	public Color CannotAffordColor;

	public Color CanAffordLightColor;

	public Color CanAffordDarkColor;

	/// <summary>
	/// 86400 seconds is one day.
	/// </summary>
	public long MarketRewardButtonResetSeconds = 86400;

	public int RandomUnlockPrice = 1500;

	/// <summary>
	/// GameManager only counts gameplay time while the stored total is below this.
	/// </summary>
	public int PlayerTargetSeconds = 900;

	public AnimationCurve CarMarketAnimation;

	public float CarMarketAnimationTime = 8f;

	public float MaxCarAnimationHeight;

	public float IPhoneXUIPositionOffset = 50;

	/// <summary>
	/// Hue cycles per unit of game time; 0.5 gives one full cycle every two seconds.
	/// </summary>
	public float RainbowMaterialChangeSpeed = 0.5f;

	[Header("Fever Mode Settings")]
	public float BloomMin;

	public float BloomMax = 1f;

	public Color TireTrailMin;

	public Color TireTrailMax;

	public float CarTrailMin;

	public float CarTrailMax = 2f;

	[Header("Continue Panel Settings")]
	public float ContinueTime = 5f;
	public float NoThanksRevealTime = 2f;
	public float HeartbeatIntensity = 1f;
	public float HeartbeatTime = 2f;

	[Header("Ruby Bonus Button Settings")]
	public int BonusRubyButtonIncrease = 20;
	public int BonusRubyButtonShowPlayAmount = 4;

	[Header("Mission Settings")]
	public Color InactiveColor;

	public Color ActiveColor;

	public Color CompletedColor;

	public Color SkippedColor;

	public Color ActiveMissionTextColor;

	public Color ActiveMissionProgressColor;

	public Color NonActiveMissionProgressColor;

	public Sprite ActiveMissionProgressBackground;

	public Sprite NonActiveMissionProgressBackground;

	public int BaseSkipPrice;

	public int IncrementalSkipPrice;

	public ReorderableListLevel RoadLevelColors;

	[Header("Native Review")]
	public int PlayCountToShowReview = 2;

	[Header("Race Settings")]
	public int[] RankingRubyBonus;

	public int[] RankingExpBonus;

	public float MinimumLowerDifficulty;
	public float MinimumHigherDifficulty = 0.5f;

	public float MaximumLowerDifficulty = 0.5f;
	public float MaximumHigherDifficulty = 1f;

	public int MaximumRankForMaximumDifficulty = 20;

	/// <summary>
	/// Shown in the locked mode button's hint text.
	/// </summary>
	public int MissionCountToUnlockMultiplayerMode = 5;

	/// <summary>
	/// Ranks past the end reuse the last entry: with three entries, rank 5 reads index 2.
	/// </summary>
	public int GetRubyForRank(int rank) => RankingRubyBonus[Mathf.Min(rank, RankingRubyBonus.Length - 1)];

	public int GetExpForRank(int rank) => RankingExpBonus[Mathf.Min(rank, RankingExpBonus.Length - 1)];
}
