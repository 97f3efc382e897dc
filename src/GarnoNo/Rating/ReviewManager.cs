/*
 * Decides when to show the rating popup, keeping all its counters and flags in PlayerPrefs so they
 * persist between sessions. Each CheckAndShowReviewNag call counts one opportunity; once enough
 * have built up and the player hasn't rated, CreatePopup shows a copy of the popup, resets the
 * counter and marks the first appearance as done.
 */
using GarnoNo.Popup;
using UnityEngine;

namespace GarnoNo.Rating
{
    public class ReviewManager
    {
        private const int DEFAULT_WAIT_COUNT = 10;//initial wait count, else
        private const int DEFAULT_WAIT_COUNT_FOR_FIRST_APPEARANCE = 5;//if this is the first we show the popup
        private const float DEFAULT_WAIT_TIME = 0f;//wait time before the popup appears

        private static bool Rated
        {
            get => PlayerPrefs.GetInt("Rating.Rated", 0) == 1;
            set => PlayerPrefs.SetInt("Rating.Rated", value ? 1 : 0);
        }

        public static bool InitialPopupShown
        {
            get => PlayerPrefs.GetInt("Rating.InitialPopupShown", 0) == 1;
            private set => PlayerPrefs.SetInt("Rating.InitialPopupShown", value ? 1 : 0);
        }

        private static int WaitCount
        {
            get => PlayerPrefs.GetInt("Rating.WaitCount", 0);
            set => PlayerPrefs.SetInt("Rating.WaitCount", value);
        }

        public static int ReviewPopupWaitCount
        {
            get => PlayerPrefs.GetInt("Rating.ReviewPopupWaitCount", DEFAULT_WAIT_COUNT);
            set => PlayerPrefs.SetInt("Rating.ReviewPopupWaitCount", value);
        }

        public static int ReviewPopupFirstAppearanceWaitCount
        {
            get => PlayerPrefs.GetInt("Rating.ReviewPopupFirstAppearanceWaitCount", DEFAULT_WAIT_COUNT_FOR_FIRST_APPEARANCE);
            set => PlayerPrefs.SetInt("Rating.ReviewPopupFirstAppearanceWaitCount", value);
        }

        public static float ReviewPopupWaitTime
        {
            get => PlayerPrefs.GetFloat("Rating.ReviewPopupWaitTime", DEFAULT_WAIT_TIME);
            set => PlayerPrefs.SetFloat("Rating.ReviewPopupWaitTime", value);
        }

        public static void CheckAndShowReviewNag(PopupRating popupTemplate, string iTunesURL)
        {
            WaitCount++;
            // A smaller threshold applies before the first popup: with defaults, a fresh install
            // shows it on the fifth call, then needs ten more calls after each showing, since
            // CreatePopup resets WaitCount to 0.
            int neededWaitCount = InitialPopupShown ? ReviewPopupWaitCount : ReviewPopupFirstAppearanceWaitCount;
            // Time.time counts seconds since startup, so with the default wait time of 0 this only
            // requires the game to have been running for some time.
            if (!Rated && WaitCount >= neededWaitCount && Time.time > ReviewPopupWaitTime)
            {
                CreatePopup(popupTemplate, "market://details?id=" + Application.identifier);
            }
        }

        private static void CreatePopup(PopupRating popupTemplate, string storeURL)
        {
            PopupRating popup = Object.Instantiate(popupTemplate);
            popup.OnOkButtonPressed += () =>
            {
                Application.OpenURL(storeURL);
                // Rated is set only when OK is pressed; declining leaves the popup eligible again
                // after the next wait.
                Rated = true;
            };

            PopupManager.Instance.Show(popup);

            WaitCount = 0;
            InitialPopupShown = true;
        }
    }
}
