/*
 * Fades the main camera background to a new colour over one second with iTween, which calls
 * OnColorUpdate by name at each step, or sets the colour at once. Only a finished fade reaches
 * OnColorComplete, which recolours the player trail during fever mode.
 */
using UnityEngine;
using System.Collections;
using GarnoNo;

public class BackgroundHandler : RGMonoBehaviour {
	
	public void ChangeBackgroundColor(Color color, bool withFade = true)
	{
		if (withFade)
		{
			iTween.ValueTo(gameObject, new Hashtable()
				{
					{ "from", Camera.main.backgroundColor },
					{ "to", color },
					{ "time", 1.0f },
					{ "easetype", iTween.EaseType.linear },
					{ "onUpdate", "OnColorUpdate" },
					{ "oncomplete", "OnColorComplete" },
					{ "oncompleteparams", color }
				});
		}
		else
		{
			OnColorUpdate(color);
		}
	}

	void OnColorUpdate(Color color)
	{
		ColorHSV backgroundColorHSV = new ColorHSV(color);
		// Darkens the colour toward 0.3 brightness by the fever dial: for example, brightness 0.9
		// with FeverDial 0.5 becomes 0.6, and a dial of 0 leaves it unchanged.
		backgroundColorHSV.v = Mathf.Lerp(backgroundColorHSV.v, 0.3f, RacingManager.Instance.FeverDial);
		Camera.main.backgroundColor = backgroundColorHSV;
	}
	
	void OnColorComplete(Color color)
	{
        if (!RacingManager.Instance.IsFeverMode) return;

		RacingManager.Instance.PlayerCar.UpdateCarTrailColor(color);

		RacingManager.Instance.PlayerCar.CurrentTrailColor = color;
	}
}
