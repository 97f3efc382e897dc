/*
 * Drives the detail panel for the selected upgrade. UpdateUI fills texts and colors from an
 * UpgradeUserDetail, picks which button shows and then starts or stops a pulse on the buttons.
 * Button taps are passed to the owner through OnUpgrade, flagged true for the ad path, and
 * OnWatchRewardedAd. UpdateUI must run before either highlight method, since both read
 * UpgradeDetails.Setup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GarnoNo.Upgrade
{
    public class TabDetail : RGMonoBehaviour
    {
        [SerializeField] private Image tabLine;

        [SerializeField] private TextMeshProUGUI levelText;
        [SerializeField] private TextMeshProUGUI typeText;
        [SerializeField] private TextMeshProUGUI typeDescText;
        [SerializeField] private TextMeshProUGUI feeText;
        
        [SerializeField] private Button upgradeButton;
        [SerializeField] private Button upgradeWithAdButton;
        
        public UnityAction<TabDetail, bool> OnUpgrade;
        public UnityAction OnWatchRewardedAd;
        
        public UpgradeUserDetail UpgradeDetails { get; set; }

        /// <summary>
        /// Kept between refreshes, so UpdateUI goes on showing the ad button until
        /// ChangeUpgradeButton is called with false.
        /// </summary>
        public bool WatchAd;

        public void UpdateUI(double currentOwned, UpgradeUserDetail upgradeDetails)
        {
            UpgradeDetails = upgradeDetails;
            tabLine.color = upgradeDetails.Setup.ThemeColor;
            upgradeButton.image.color = upgradeDetails.Setup.ThemeColor;
            typeText.text = $"{upgradeDetails.Setup.Name}";
            // Description is a format string whose {0} receives CurrentLevel * 10, so level 3
            // shows 30.
            typeDescText.text = string.Format(upgradeDetails.Setup.Description, upgradeDetails.CurrentLevel * 10);
            // A completed upgrade shows a dash and MAX; otherwise the level shown is the next one,
            // so CurrentLevel 2 reads Level 3.
            feeText.text = $"{(upgradeDetails.IsCompleted() ? "-" : upgradeDetails.GetCurrentPrice().AbbrivateNum())}";
            levelText.text = $"{(upgradeDetails.IsCompleted() ? "MAX" : $"Level {(upgradeDetails.CurrentLevel + 1)}")}";
            ChangeUpgradeButton(WatchAd, currentOwned, upgradeDetails);
            // Must follow ChangeUpgradeButton, because it reads the interactable states that call
            // just set.
            UpdateHighlight();
        }

        public void ChangeUpgradeButton(bool watchAd, double currentOwned, UpgradeUserDetail upgradeDetails)
        {
            WatchAd = watchAd;
            // Ad mode returns before any price or completion check, so only the free button is
            // shown.
            if (WatchAd)
            {
                upgradeButton.interactable = false;
                upgradeButton.gameObject.SetActive(false);
                upgradeWithAdButton.gameObject.SetActive(true);
                upgradeWithAdButton.interactable = true;
                return;
            }
            // Otherwise the normal button is always visible and is enabled only when affordable
            // and not completed; with 150 owned and a price of 100 it is enabled.
            if (currentOwned >= upgradeDetails.GetCurrentPrice() && !UpgradeDetails.IsCompleted())
            {
                upgradeButton.gameObject.SetActive(true);
                upgradeButton.interactable = true;
                
                upgradeWithAdButton.interactable = false;
                upgradeWithAdButton.gameObject.SetActive(false);
            } else {
                upgradeButton.gameObject.SetActive(true);
                upgradeButton.interactable = false;
                
                upgradeWithAdButton.interactable = false;
                upgradeWithAdButton.gameObject.SetActive(false);
            }
        }

        public void OnUpgradeButtonTap()
        {
            if (OnUpgrade != null)
            {
                OnUpgrade(this, false);
            }
        }
        
        /// <summary>
        /// The ad callback fires before OnUpgrade(this, true), so listeners get the ad request
        /// first.
        /// </summary>
        public void OnUpgradeWithAdButtonTap()
        {
            if (OnWatchRewardedAd != null)
            {
                OnWatchRewardedAd();
            }
            
            if (OnUpgrade != null)
            {
                OnUpgrade(this, true);
            }
        }
        
        public void UpdateHighlight()
        {
            // Either button being interactable means an action is available, and that is what
            // starts the pulse.
            if (upgradeButton.interactable || upgradeWithAdButton.interactable)
            {
                StartHighlight();
            } else
            {
                StopHighlight();
            }
        }

        public void StartHighlight()
        {
            // With highlighting disabled, neither StartHighlight nor StopHighlight touches the
            // colors, so the theme color from UpdateUI stays.
            if (!UpgradeDetails.Setup.HighlightEnabled) return;

            // Stopping first keeps two HighlightAnim tweens from running on the same object.
            StopHighlight();
            // Ping-pongs between ThemeColor and ThemeColor times HighlightColor, with iTween
            // calling UpdateColor by name on each step; a half-grey HighlightColor dims the button
            // toward half brightness and back.
            iTween.ValueTo(gameObject, new System.Collections.Hashtable
            {
                {"name", "HighlightAnim"},
                {"from", UpgradeDetails.Setup.ThemeColor},
                {"to", UpgradeDetails.Setup.ThemeColor * UpgradeDetails.Setup.HighlightColor},
                {"time", UpgradeDetails.Setup.HighlightSpeed},
                {"easetype", UpgradeDetails.Setup.HighlightEaseType},
                {"looptype", "pingPong"},
                {"onUpdate", "UpdateColor"}
            });
        }

        private void UpdateColor(Color color)
        {
            upgradeButton.image.color = color;
            if(upgradeWithAdButton != null)
                upgradeWithAdButton.image.color = color;
        }
        public void StopHighlight()
        {
            if (!UpgradeDetails.Setup.HighlightEnabled) return;

            iTween.StopByName(gameObject, "HighlightAnim");
            // Resets the upgrade button after the tween stops, so it does not stay at a mid-pulse
            // color.
            upgradeButton.image.color = UpgradeDetails.Setup.ThemeColor;
        }
    }
}
