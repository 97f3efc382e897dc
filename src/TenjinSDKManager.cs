/*
 * Singleton that fetches the tracking SDK instance and connects it on Start and again on every
 * resume from pause.
 */
using GarnoNo;
using UnityEngine;

public class TenjinSDKManager:MonoSingleton<TenjinSDKManager>
{
	[HideInInspector] public BaseTenjin BaseTenjin;
	
	void Start()
	{
		BaseTenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
		BaseTenjin.Connect();           
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// A false pauseStatus means the app is resuming.
		if(!pauseStatus){
			BaseTenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
			BaseTenjin.Connect();                      
		}
	}
}
