/*
 * Starts the Facebook SDK once, logs an app activation, and pauses game time while the SDK's UI
 * hides the game.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	private void Awake()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// A zero time scale stops scaled time until the game is shown again.
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}
}
