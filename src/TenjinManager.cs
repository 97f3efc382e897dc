/*
 * Gets a Tenjin instance and connects it on start and again on each resume, keeping the latest
 * instance in BaseTenjin.
 */
using UnityEngine;
using GarnoNo;

public class TenjinManager : MonoSingleton<TenjinManager>
{

    [HideInInspector]
    public BaseTenjin BaseTenjin;

    private void Start()
    {
        BaseTenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
        BaseTenjin.Connect();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Unity passes false when the app resumes, so pausing never reconnects.
        if (!pauseStatus)
        {
            BaseTenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
            BaseTenjin.Connect();
        }
    }
}
