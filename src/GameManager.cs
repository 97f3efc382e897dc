/*
 * Runs one play session of the scene. Start resets run state, and StartGame begins solo or race
 * play. Score also drives a difficulty value, and currency spending goes through here. A solo run
 * ends in CompleteEndGame, which opens the end panel with or without a continue. A race ends in
 * EndRace and the end race overlay, which calls back into EndGame after its fade. At startup the
 * code picks between the VIP offer and the review nag, and RestartGame reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using GarnoNo;
using TMPro;
using GameAnalyticsSDK;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using GarnoNo.Rating;

public class GameManager : MonoSingleton<GameManager>
{
	[SerializeField]
	private LevelChangerUIHandler cameraZoom;

	[SerializeField]
	private Shake shake;

	[SerializeField]
	private EndGameScript endGamePanel;

	[SerializeField]
	private EndRaceScript endRacePanel;

	[SerializeField]
	private Tutorial tutorial;

	[SerializeField]
	private ContinuePanel continuePanel;

	[SerializeField]
	private TextMeshProUGUI resumeCountdownText;

	[SerializeField]
	private StartMenu startMenu;

	[SerializeField]
	private PopupVIP vipPopupTemplate;

	[SerializeField]
	private PopupRating rateUsPopupTemplate;

	[SerializeField]
	private Material rainbowMaterial;

	public GameSettings GameSettings;
	public Currency CurrencyPanel;

	public Tutorial Tutorial => tutorial;

	public bool IsStartAnimationPlaying { get; set; }

	public bool IsStarted { get; set; }

	public bool IsFinished { get; set; }

	public bool IsGameOver { get; set; }

	public bool IsContinueUsed { get; set; }

	public bool IsAnimating { get; set; }

	private bool isLoadingNewPage;

	/// <summary>
	/// Collects score changes apart from the score itself, so difficulty can be reset without
	/// touching the score.
	/// </summary>
	private int difficultyScoreCounter;

	public int GameCount
	{
		get => PlayerPrefs.GetInt("GameCountKey", 0);
		set => PlayerPrefs.SetInt("GameCountKey", value);
	}

	private int score;
	public int Score
	{
		get => score;
		set
		{
			var diff = value - score;
			score = value;
			difficultyScoreCounter += diff;
			// Maps the counter onto 0..1: 6 or less gives 0, 65 or more gives 1, and 20 gives
			// (20-6)/59 ≈ 0.24.
			globalDifficulty = Mathf.InverseLerp(6, 65, difficultyScoreCounter);
		}
	}

	private float globalDifficulty;
	public float GlobalDifficulty => globalDifficulty;

	private float gameplayTimer = 0;

	private bool isCountingGameplayTime = false;

	public List<Car> FinalRaceResults;

	private void Awake()
	{
	}

	private void Start()
	{
		StartCoroutine(RainbowMaterialRoutine());
		CustomConsentDialogManager.Instance.ConsentCheckListener += AdsManager.Instance.OnConsentChange;
		// Decided once per scene start: gameplay time is only counted while the stored total is
		// below PlayerTargetSeconds.
		isCountingGameplayTime = CarUserDataManager.Instance.GameplayTime < GameSettings.PlayerTargetSeconds;
		IsAnimating = false;
		IsStarted = false;
		IsStartAnimationPlaying = false;
		IsFinished = false;
		IsGameOver = false;
		IsContinueUsed = false;
		CarUserDataManager.Instance.PlayCounter++;
		Score = 0;
		// Zeroed after the Score assignment so this run's difficulty counter starts from nothing.
		difficultyScoreCounter = 0;
		// At most one prompt per start. Nothing shows while the consent dialog is pending, and the
		// review nag is skipped when the VIP popup was opened.
		if (!MoPubAndroid.ShouldShowConsentDialog && !CheckShowVIPPopup())
		{
			ReviewManager.ReviewPopupWaitCount = GameSettings.PlayCountToShowReview;
			ReviewManager.CheckAndShowReviewNag(rateUsPopupTemplate, "https://itunes.apple.com/app/idYOUR_APP_ID");
		}
		gameplayTimer = 0f;
	}

	private void Update()
	{
		if (isCountingGameplayTime && IsStarted && !IsFinished)
		{
			gameplayTimer += TimeManager.DeltaTime;
		}
	}

	private IEnumerator RainbowMaterialRoutine()
	{
		var timer = 0f;
		while (true)
		{
			var hueChangeSpeed = GameSettings.RainbowMaterialChangeSpeed;
			if (rainbowMaterial != null)
			{
				timer += TimeManager.DeltaTime * hueChangeSpeed;
				// Keeps the hue offset in 0..1; at speed 0.5 the hue wraps once every two seconds
				// of game time.
				timer = Mathf.Repeat(timer, 1);
				rainbowMaterial.SetVector("_HSVAAdjust", new Vector4(timer, 0, 0, 0));
			}
			yield return null;
		}
	}

	public static void RestartGame()
	{
		// Stops a second scene load while one is already under way.
		if (Instance.isLoadingNewPage)
		{
			return;
		}
		CarFactory.Instance.ClearCars();
		Instance.isLoadingNewPage = true;
		if (CarUserDataManager.Instance.IsNewUser)
		{
			// New users count every restart.
			CarUserDataManager.Instance.InitialGameCount++;
		}
		CarLoadingManager.Instance.LoadScene("GameScene");
	}

	public void StartGame()
	{
		AdsManager.Instance.StartNewGameplayTimer();
		// The progression name separates race starts from solo starts in analytics.
		GameAnalytics.NewProgressionEvent(
			GAProgressionStatus.Start,
			RacingManager.Instance.IsMultiplayer ? "race" : "game"
		);
		RacingManager.Instance.StartRace();
		CarFactory.Instance.OnGameStart();
		IsStarted = true;
		IsStartAnimationPlaying = false;
	}

	private void AnimateCameraToSize(float size)
	{
		// iTween calls the onUpdate and oncomplete handlers by method name, so renaming
		// OnCameraSizeUpdate or OnCameraSizeComplete breaks the animation without a compile error.
		iTween.ValueTo(gameObject, new Hashtable
		{
			{ "name", "RopeSizeAnimation" },
			{ "from", Camera.main.orthographicSize },
			{ "to", size },
			{ "time", 0.3f },
			{ "easetype", iTween.EaseType.easeOutSine },
			{ "onUpdate", "OnCameraSizeUpdate" },
			{ "oncomplete", "OnCameraSizeComplete" }
		});
	}

	private void OnCameraSizeUpdate(float size)
	{
		Camera.main.orthographicSize = size;
	}

	private void OnCameraSizeComplete()
	{
		// Play counts as started only once the zoom finishes.
		IsStarted = true;
		IsAnimating = false;
	}

	public void IncreaseCurrency()
	{
		IncreaseCurrency(1);
	}

	public void IncreaseCurrency(int amount)
	{
		// Stored currency is a double and is truncated to int before adding, so any fractional
		// part of the balance is dropped.
		CurrencyPanel.SetValuePermanent((int)CarUserDataManager.Instance.Currency + amount);
	}

	public double GetCurrency()
	{
		return CarUserDataManager.Instance.Currency;
	}

	public bool CanAfford(int price)
	{
		return GetCurrency() >= price;
	}

	public bool SpendCurrency(int amount)
	{
		if (CanAfford(amount))
		{
			// Runs only when the price is affordable. For example, a balance of 100 and a price of
			// 150 return false and change nothing.
			CurrencyPanel.SetValuePermanent((int)CarUserDataManager.Instance.Currency - amount);
			return true;
		}

		return false;
	}

	public void ResumeGame()
	{
		// Revives the car on the next straight road after the one it last entered, then starts the
		// countdown.
		RacingManager.Instance.PlayerCar.ReviveCar(RacingManager.Instance.GetNextStraightRoad(RacingManager.Instance.PlayerCar.LastEnteredRoad));
		StartCoroutine(ResumeCountdown());
		cameraZoom.AnimateToZoom(8.5f);
	}

	private IEnumerator ResumeCountdown()
	{
		resumeCountdownText.enabled = true;
		resumeCountdownText.text = "3";
		yield return new WaitForSeconds(1f);
		resumeCountdownText.text = "2";
		yield return new WaitForSeconds(1f);
		resumeCountdownText.text = "1";
		yield return new WaitForSeconds(1f);
		resumeCountdownText.enabled = false;

		// The car stays flagged dead through the three-second countdown, which runs on scaled time
		// through WaitForSeconds.
		RacingManager.Instance.PlayerCar.IsDeath = false;
	}

	public void CompleteEndGame(bool isNewHighscore)
	{
		AdsManager.Instance.HandleEndGameplay();
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", score);
		RubyHapticManager.Haptic(HapticTypes.Failure);
		GameCenterManager.Instance.PostScoreOnLeaderBoard(score);
		IsFinished = true;
		cameraZoom.AnimateToZoom(10f);
		shake.shakeDuration = 0.2f;
		RacingManager.Instance.PerfectFail(RacingManager.Instance.PlayerCar);

		// A continue is offered once per session, only in solo play and only at or above
		// MinimumScoreForContinue. With a minimum of 10, a first crash at score 12 offers it and
		// marks it used, so the next crash goes straight to the final panel.
		if (IsContinueUsed || Score < GameSettings.MinimumScoreForContinue || RacingManager.Instance.IsMultiplayer)
		{
			endGamePanel.gameObject.SetActive(true);
			StartCoroutine(endGamePanel.ShowEndRoutine(score, (int)CarUserDataManager.Instance.HighScore, isNewHighscore));
		}
		else
		{
			IsContinueUsed = true;
			endGamePanel.gameObject.SetActive(true);
			StartCoroutine(endGamePanel.ShowEndRoutine(score, (int)CarUserDataManager.Instance.HighScore, isNewHighscore, true));
		}
	}

	public void EndRace(bool isCompleted)
	{
		// CurrentRank is zero-based, so only ranks 0..2 report the mission, and they report their
		// place as 1..3.
		if (RacingManager.Instance.PlayerCar.CurrentRank < 3 && isCompleted)
		{
			MissionsManager.Instance.EventReport(
				MissionsType.MultiplayerCompleteRank,
				RacingManager.Instance.PlayerCar.CurrentRank + 1);
		}
		AdsManager.Instance.HandleEndGameplay();
		if (isCompleted)
		{
			GameAnalytics.NewProgressionEvent(
				GAProgressionStatus.Complete,
				"race",
				RacingManager.Instance.PlayerCar.CurrentRank + 1);
		}
		else
		{
			GameAnalytics.NewProgressionEvent(
				GAProgressionStatus.Fail,
				"race",
				RacingManager.Instance.PlayerCar.CurrentRank + 1);
		}
		RubyHapticManager.Haptic(isCompleted ? HapticTypes.Success : HapticTypes.Failure);
		IsFinished = true;
		cameraZoom.AnimateToZoom(10f);
		if (!isCompleted)
		{
			shake.shakeDuration = 0.2f;
		}

		// Copied into a new list before OnRaceFinish, so the stored standings do not follow later
		// ranking changes.
		FinalRaceResults = CarFactory.Instance.GetCurrentRanking().ToList();
		CarFactory.Instance.OnRaceFinish();
		CurrencyPanel.gameObject.SetActive(true);
		// The overlay calls EndGame itself once its fade completes.
		endRacePanel.ShowEndRace(isCompleted);
	}

	public void EndGame()
	{
		// The score mission only counts runs with no perfect success.
		if (!RacingManager.Instance.AnyPerfectSuccess)
		{
			MissionsManager.Instance.EventReport(
				MissionsType.ReachScoreWOPerfects,
				score);
		}
		MissionsManager.Instance.CheckMissionCompleted();
		CarUserDataManager.Instance.GameplayTime += gameplayTimer;
		// Stored in PlayerPrefs, so the count carries over between sessions.
		GameCount++;
		IsGameOver = true;
	}

	private bool CheckShowVIPPopup()
	{
		// Subscribers never see the popup, and their counter is not advanced.
		if (PurchaseManager.Instance.IsSubActive)
		{
			return false;
		}
		var result = false;
		if (CarUserDataManager.Instance.WillShowVIPPopup)
		{
			if (CarUserDataManager.Instance.IsNewUser)
			{
				// The post-increment compares the old value, so new users get the popup from the
				// sixth check on (old value 5) and others from the second (old value 1). The
				// counter advances on every check, whether or not the popup shows.
				if (CarUserDataManager.Instance.ShowVIPPopupGameCounter++ > 4)
				{
					result = true;
				}
			}
			else if (CarUserDataManager.Instance.ShowVIPPopupGameCounter++ > 0)
			{
				result = true;
			}
		}
		else if (CarUserDataManager.Instance.WillShowRoutineVIPPopup)
		{
			if (CarUserDataManager.Instance.ShowVIPPopupGameCounter++ > 4)
			{
				result = true;
			}
		}
		if (result)
		{
			// If the player subscribes while the popup is open, the VIP market is flagged when it
			// closes.
			OpenVIPPurchaseMenu(popupBase =>
			{
				if (PurchaseManager.Instance.IsSubActive)
				{
					CarUserDataManager.Instance.WillShowVIPMarket = true;
				}
			});
		}
		return result;
	}

	public void OpenVIPPurchaseMenu(UnityAction<PopupBase> onClose = null)
	{
		var popup = Instantiate(vipPopupTemplate);
		if (onClose != null)
		{
			// The close callback is attached before the popup is shown.
			popup.OnClose += onClose;
		}
		PopupManager.Instance.Show(popup);
		// Init runs after the popup has been handed to the PopupManager.
		popup.Init();
	}
}
