// Stand-in for the InAppBrowser plugin (InAppBrowser, InAppBrowserBridge, BrowserJSCallback): logs the pages and scripts it is asked for.
using UnityEngine;
using UnityEngine.Events;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public string pageTitle;
        public bool displayURLAsPageTitle;
    }

    public static void OpenURL(string URL, DisplayOptions displayOptions)
    {
        Debug.Log("InAppBrowser: " + URL);
    }

    public static void ClearCache()
    {
        Debug.Log("InAppBrowser: cache cleared");
    }

    public static void ExecuteJS(string JSCommand)
    {
        Debug.Log("InAppBrowser: execute JS " + JSCommand);
    }
}

public class BrowserJSCallback : UnityEvent<string> { }

public class InAppBrowserBridge : MonoBehaviour
{
    public BrowserJSCallback onJSCallback = new BrowserJSCallback();
}
