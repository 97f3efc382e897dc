/*
 * Drives the menu button that switches between solo and race mode. Start fills in the high score
 * and the mode layout, and flags a notification when race mode is unlocked but never shown. A tap
 * flips RacingManager's mode and redraws, or shakes the hint text while race mode is locked.
 * UpdateUI picks the locked layout, which shows the mission requirement, or the unlocked one,
 * which shows level and progress. UnlockWithAnimation replays the button when race mode opens.
 */
using TMPro;
using GarnoNo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameModeController : RGMonoBehaviour
{
	[SerializeField]
	private Sprite multiplayerIcon;

	[SerializeField]
	private Sprite singlePlayerIcon;

	[SerializeField]
	private Sprite lockIcon;

	[SerializeField]
	private Sprite lockedBackground;

	[SerializeField]
	private Sprite normalBackground;

	[SerializeField]
	private Image modeImage;

	[SerializeField]
	private Image rankFill;

	[SerializeField]
	private TextMeshProUGUI rankText;

	[SerializeField]
	private TextMeshProUGUI highScoreText;

	[SerializeField]
	private TextMeshProUGUI tapToSwitchText;

	[SerializeField]
	private GameObject multiplayerContainer;

	[SerializeField]
	private GameObject singlePlayerContainer;

	[SerializeField]
	private GameObject lockedContainer;

	[SerializeField]
	private Image buttonBackground;

	[SerializeField]
	private MenuButtonItem buttonItem;

	private void Start()
	{
		highScoreText.text = CarUserDataManager.Instance.HighScore.ToString();
		UpdateUI(RacingManager.Instance.IsMultiplayer);
		// The notification stays until the race layout is first shown.
		if (CarUserDataManager.Instance.IsMultiplayerUnlocked
			&& !CarUserDataManager.Instance.HasPlayedMultiplayer)
		{
			buttonItem.ShowNotification();
		}
	}

	public void OnSwitchButtonTap()
	{
		if (CarUserDataManager.Instance.IsMultiplayerUnlocked)
		{
			var isMultiplayer = !RacingManager.Instance.IsMultiplayer;
			RacingManager.Instance.IsMultiplayer = isMultiplayer;
			UpdateUI(isMultiplayer);
		}
		else
		{
			// A tap while locked only shakes the hint text; the mode stays as it is.
			iTween.ShakeRotation(tapToSwitchText.gameObject, iTween.Hash(
				"z", 10f,
				"time", 0.3f,
				"easetype", iTween.EaseType.linear
			));
		}
	}

	public void UpdateUI(bool isMultiplayer)
	{
		if (!CarUserDataManager.Instance.IsMultiplayerUnlocked)
		{
			buttonBackground.sprite = lockedBackground;
			multiplayerContainer.SetActive(false);
			singlePlayerContainer.SetActive(false);
			lockedContainer.SetActive(true);
			modeImage.sprite = lockIcon;
			// The locked state draws at 75% alpha, and the mode icon takes the background's colour
			// rather than its own.
			buttonBackground.color = buttonBackground.color.ChangeAlpha(0.75f);
			modeImage.color = buttonBackground.color.ChangeAlpha(0.75f);
			tapToSwitchText.text =
				$"Complete {GameManager.Instance.GameSettings.MissionCountToUnlockMultiplayerMode} Challenges";
		}
		else
		{
			buttonBackground.sprite = normalBackground;
			buttonBackground.color = buttonBackground.color.ChangeAlpha(1f);
			modeImage.color = buttonBackground.color.ChangeAlpha(1f);
			multiplayerContainer.SetActive(isMultiplayer);
			singlePlayerContainer.SetActive(!isMultiplayer);
			lockedContainer.SetActive(false);
			tapToSwitchText.text = "Tap To Switch";
			modeImage.sprite = isMultiplayer ? multiplayerIcon : singlePlayerIcon;
			rankText.text = $"Level {CarUserDataManager.Instance.CurrentRank}";
			rankFill.fillAmount = CarUserDataManager.Instance.GetFillRatio();
			// Just showing the race layout counts as having played it, which clears the
			// notification for good.
			if (isMultiplayer)
			{
				// It is unlocked, played and should not see the notification
				CarUserDataManager.Instance.HasPlayedMultiplayer = true;
				buttonItem.HideNotification();
			}
		}
	}

	public IEnumerator UnlockWithAnimation()
	{
		const float animationDuration = 0.3f;
		buttonItem.Hide(0, animationDuration);
		yield return new WaitForSeconds(animationDuration);
		// Redrawn in the solo layout while the button is hidden, then shown again with its
		// notification.
		UpdateUI(false);
		buttonItem.ShowNotification();
		buttonItem.Show(0, animationDuration);
	}
}
