/*
 * Fades in an end-of-race overlay and then shows either the completed or the failed panel. Awake
 * hides both panels and the overlay. ShowEndRace runs a short fade, ends the game in GameManager,
 * asks for an interstitial and then opens the chosen panel.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

public class EndRaceScript : RGMonoBehaviour
{
	[SerializeField]
	private RaceFailedPanelHandler raceFailedPanel;

	[SerializeField]
	private RaceCompletedPanelHandler raceCompletedPanel;

	private CanvasGroup _cg;

	/// <summary>
	/// Fetched once and cached, so Awake and the fade share one component.
	/// </summary>
	private CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());

	private void Awake()
	{
		raceFailedPanel.gameObject.SetActive(false);
		raceCompletedPanel.gameObject.SetActive(false);

		cg.alpha = 0;
		cg.blocksRaycasts = cg.interactable = false;
	}

	public void ShowEndRace(bool isCompleted)
	{
		StartCoroutine(EndRaceRoutine(isCompleted));
	}

	private IEnumerator EndRaceRoutine(bool isCompleted)
	{
		// Input is switched on before the fade starts, so the overlay takes taps during the 0.2
		// second ramp.
		cg.interactable = cg.blocksRaycasts = true;

		var timer = 0f;
		const float animTime = 0.2f;
		while (timer < animTime)
		{
			timer += TimeManager.DeltaTime;
			cg.alpha = timer / animTime;
			yield return null;
		}

		// The last step can push timer/animTime past 1, so alpha is set to exactly 1 here.
		cg.alpha = 1f;

		GameManager.Instance.EndGame();
		AdsManager.Instance.TryShowInterstitial();

		if (isCompleted)
		{
			raceCompletedPanel.Appear();
		}
		else
		{
			raceFailedPanel.Appear();
		}
	}
}
