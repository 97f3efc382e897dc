/*
 * Loads the remote ad interval through Firebase Remote Config. StartFirebase checks dependencies
 * on a background task, then queues the defaults and a fetch onto Unity's main thread.
 * GetAdsInterval reads the activated value and falls back to 25 until the defaults are in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.RemoteConfig;
using GarnoNo;
using UnityEngine;

public class FirebaseManager : MonoSingleton<FirebaseManager>
{
	protected bool isFirebaseInitialized = false;

	private bool UIEnabled = true;
	private string logText = String.Empty;
	const int kMaxLogSize = 16382;

	private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

	public void StartFirebase()
	{
		// The continuation can run off the main thread, which is why the Firebase setup is passed
		// through RunOnMainThread.
		FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
		{
			dependencyStatus = task.Result;

			if (dependencyStatus == DependencyStatus.Available)
			{
				RunOnMainThread(() =>
				{
					SetDefaults();
					FetchDataAsync();
				});
			}
			else
			{
				Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
			}
		});
	}

	public IEnumerator ThisWillBeExecutedOnTheMainThread(Action method)
	{
		method();
		yield return null;
	}

	public void RunOnMainThread(Action method)
	{
		// Wraps the action in a one-step coroutine so the dispatcher runs it during a main-thread
		// frame.
		UnityMainThreadDispatcher.Instance().Enqueue(ThisWillBeExecutedOnTheMainThread(method));
	}

	void SetDefaults()
	{
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		defaults.Add("int_ad_delay", 25d);

		FirebaseRemoteConfig.SetDefaults(defaults);
		// Set only after the defaults exist, so GetAdsInterval never reads the key before it has a
		// value.
		isFirebaseInitialized = true;
	}

	public Task FetchDataAsync()
	{
		Task fetchTask =
			FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(2));
		return fetchTask.ContinueWith(FetchComplete);
	}

	void FetchComplete(Task fetchTask)
	{
		// Fetched values only become visible to GetValue after activation; until then the defaults
		// are returned.
		FirebaseRemoteConfig.ActivateFetched();
	}

	public float GetAdsInterval()
	{
		if (!isFirebaseInitialized)
			return 25;

		return (float)FirebaseRemoteConfig.GetValue("int_ad_delay").DoubleValue;
	}
}
