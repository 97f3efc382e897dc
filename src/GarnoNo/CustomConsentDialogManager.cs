/*
 * Keeps the player's ads and analytics consent flags in PlayerPrefs and shows the consent popup.
 * Each flag is read from PlayerPrefs on its first get and cached after that, while its setter
 * updates the cache and writes the new value straight back. ShowConsentDialog makes a new copy of
 * the popup template, hooks the listener to its close event, shows it through the popup manager
 * and then initializes it.
 */
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo
{
    public class CustomConsentDialogManager : MonoSingleton<CustomConsentDialogManager>
    {
        [SerializeField]
        private CustomConsentDialog.CustomConsentDialogPopup popupTemplate;
        private static readonly string AdsConsentKey = "AdsConsent";
        private static readonly string AnalyticsConsentKey = "AnalyticsConsent";

        /// <summary>
        /// Once one of these is true, its getter never reads PlayerPrefs again.
        /// </summary>
        private bool isAdsConsentLoaded = false;
        private bool isAnalyticsConsentLoaded = false;

        private bool adsConsent;
        public bool AdsConsent
        {
            get
            {
                if (!isAdsConsentLoaded)
                {
                    isAdsConsentLoaded = true;
                    // A missing key defaults to 1, so a player with no saved choice counts as
                    // consenting.
                    adsConsent = PlayerPrefs.GetInt(AdsConsentKey, 1) == 1;
                }

                return adsConsent;
            }
            set
            {
                adsConsent = value;
                // The setter leaves the load flag alone, so a later first get only reloads the
                // value just written.
                PlayerPrefs.SetInt(AdsConsentKey, value ? 1 : 0);
            }
        }

        private bool analyticsConsent;
        public bool AnalyticsConsent
        {
            get
            {
                if (!isAnalyticsConsentLoaded)
                {
                    isAnalyticsConsentLoaded = true;
                    analyticsConsent = PlayerPrefs.GetInt(AnalyticsConsentKey, 1) == 1;
                }
                return analyticsConsent;
            }
            set
            {
                analyticsConsent = value;
                PlayerPrefs.SetInt(AnalyticsConsentKey, value ? 1 : 0);
            }
        }

        /// <summary>
        /// True only when both flags are true.
        /// </summary>
        public bool FullConsent => AdsConsent && AnalyticsConsent;

        private void Awake()
        {
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        public UnityAction ConsentCheckListener;

        public void ShowConsentDialog(bool isInitialShow = false)
        {
            var popup = Instantiate(popupTemplate);

            if (ConsentCheckListener != null)
            {
                // Attached only if a listener is set at show time; the lambda reads the field when
                // the popup closes, so it calls whatever listener is assigned at that moment.
                popup.OnClose += (sender) => { ConsentCheckListener(); };
            }

            PopupManager.Instance.Show(popup, 0f, false);
            // Init runs after Show and receives isInitialShow unchanged.
            popup.Init(isInitialShow);
        }

        void OnDisable()
        {
            // Clears the callback so the disabled manager stops holding it.
            ConsentCheckListener = null;
        }
    }
}
