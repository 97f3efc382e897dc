/*
 * Opens in-app browser pages when a link inside a TextMeshPro text is clicked. Start caches the
 * text component and the camera to hit-test with. OnPointerClick finds the link under the pointer
 * and maps its link ID to a page, and IDs other than the two listed are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    TextMeshProUGUI textMeshPro;
    Canvas canvas;
    Camera camera;

    void Start()
    {
        textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        canvas = gameObject.GetComponentInParent<Canvas>();

        // TextMeshPro hit testing needs a null camera for overlay canvases and the canvas's world
        // camera for every other render mode. Start must run before a click, or the camera is
        // never set.
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            camera = null;
        else
            camera = canvas.worldCamera;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The test uses Input.mousePosition rather than the event's position. A result of -1 means
        // no link lies under the pointer.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, camera);
        if (linkIndex != -1)
        { // was a link clicked?
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            switch(linkInfo.GetLinkID())
            {
                case "id_1":
                    InAppBrowser.OpenURL("http://terms.example/terms/subscriptionsd.html", new InAppBrowser.DisplayOptions() { pageTitle = "Sling Drift" });
                    break;
                case "id_2":
                    InAppBrowser.OpenURL("http://terms.example/terms/privacypolicy.html", new InAppBrowser.DisplayOptions() { pageTitle = "Sling Drift" });
                    break;
            }
        }
    }
}
