/*
 * The consent popup. Accept grants and decline refuses both ads and analytics consent, then it
 * closes, which runs the manager's ConsentCheckListener. The first, forced showing has no close
 * button, so the player must answer; shown again from the settings it can be closed unchanged.
 */
using GarnoNo.Popup;
using UnityEngine;

namespace GarnoNo.CustomConsentDialog
{
    public class CustomConsentDialogPopup : PopupBase
    {
        [SerializeField] private GameObject closeButton;

        public void Init(bool isInitialShow)
        {
            closeButton.SetActive(!isInitialShow);
        }

        public void OnAcceptButtonTap()
        {
            SetConsent(true);
        }

        public void OnDeclineButtonTap()
        {
            SetConsent(false);
        }

        public void OnCloseButtonTap()
        {
            Close();
        }

        private void SetConsent(bool granted)
        {
            CustomConsentDialogManager.Instance.AdsConsent = granted;
            CustomConsentDialogManager.Instance.AnalyticsConsent = granted;
            Close();
        }
    }
}
