/*
 * On start, subscribes to the in-app browser bridge's JavaScript callback; when a page sends
 * exactly "ping", logs it and runs javaScriptCode in the browser.
 */
using UnityEngine;

public class JSExecute : MonoBehaviour
{
    public string javaScriptCode = "alert('pong!')";

    // Use this for initialization
    void Start()
    {
        InAppBrowserBridge bridge = FindObjectOfType<InAppBrowserBridge>();
        bridge.onJSCallback.AddListener(OnMessageFromJS);
    }

    void OnMessageFromJS(string jsMessage)
    {
        if (jsMessage.Equals("ping"))
        {
            Debug.Log("Ping message received!");
            InAppBrowser.ExecuteJS(javaScriptCode);
        }
    }
}
