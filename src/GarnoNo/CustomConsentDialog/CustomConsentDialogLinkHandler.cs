/*
 * Turns a tap on a link inside the consent text into an in-app browser page. On click, it finds
 * which TextMesh Pro link lies under the pointer, maps that link's ID to a fixed privacy policy
 * address and opens it. The text component is fetched once in Awake, so it must sit on the same
 * GameObject as this handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GarnoNo.CustomConsentDialog
{
    public class CustomConsentDialogLinkHandler : RGMonoBehaviour, IPointerClickHandler
    {
        private TextMeshProUGUI textMeshPro;
        
        private void Awake()
        {
            this.textMeshPro = GetComponent<TextMeshProUGUI>();
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
        
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Hit-tests the current mouse position with the root canvas camera; the result is the
            // index of the link under that point, or -1 when there is none.
            var linkIndex =
                TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, textMeshPro.canvas.rootCanvas.worldCamera);
            if (linkIndex != -1)
            {
                var linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
                var url = string.Empty;
                // The IDs come from the link tags in the dialog text and must match these strings
                // exactly; any other ID reaches the default case and leaves url empty.
                switch (linkInfo.GetLinkID())
                {
                    case "google":
                        url = "https://policies.google.com/privacy";
                        break;
                    case "facebook":
                        url = "https://www.facebook.com/policy.php";
                        break;
                    case "mopub-privacy":
                        url = "https://www.mopub.com/legal/privacy";
                        break;
                    case "mopub-partners":
                        url = "https://www.mopub.com/legal/partners";
                        break;
                    case "belvotec":
                        url = "http://belvotec.com/terms/privacypolicy.html";
                        break;
                    case "tenjin":
                        url = "https://www.tenjin.io/privacy/";
                        break;
                    case "gameanalytics":
                        url = "https://gameanalytics.com/privacy";
                        break;
                    default:
                        break;
                }

                // An unmatched ID leaves url empty, so tapping such a link does nothing instead of
                // opening a blank page.
                if (!string.IsNullOrEmpty(url))
                {
                    var options = new InAppBrowser.DisplayOptions() {pageTitle = "Sling Drift"};
                    InAppBrowser.OpenURL(url, options);
                }
            }
        }
    }
}
