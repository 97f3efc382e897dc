/*
 * One tab button in the upgrade bar. CompleteSetup binds the tab to an UpgradeInfo. TabChanged
 * sets whether it is active and sizes its height. UpdateHighlight pulses an inactive tab whose
 * upgrade is affordable and shows its notification icon. Tapping an inactive, enabled tab reports
 * it through onTabChange. CompleteSetup must run before the highlight methods or GetId, which read
 * setupDetails.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GarnoNo.Upgrade
{

    public class TabItem : RGMonoBehaviour
    {
        [SerializeField] private Image tabImage;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private GameObject notificationIcon;

        public UnityAction<TabItem> onTabChange;

        private UpgradeInfo setupDetails;
        
        public bool IsActiveTab { get; set; }
        /// <summary>
        /// Position in the owner's list; TabChanged compares it with the selected index.
        /// </summary>
        public int Index { get; set; }
        public bool IsDisabled;

        public void CompleteSetup(UpgradeInfo setupDetails)
        {
            this.setupDetails = setupDetails;
            image.color = setupDetails.ThemeColor;
            tabImage.sprite = setupDetails.TabIcon;
        }

        public void TabChanged(int currentTab = 0, bool withAnimation = true)
        {
            IsActiveTab = currentTab == Index;
            // The active tab's icon is fully opaque, and the others sit at 0.7 alpha.
            tabImage.color = tabImage.color.ChangeAlpha(IsActiveTab ? 1 : 0.7f);
            if (withAnimation)
            {
                // Stops any earlier height tween, so quick switching never runs two at once.
                iTween.StopByName(gameObject, "TabChangeAnimation");
                // Tweens the height from its current value to 96 when active or 86 when inactive
                // over 0.1 seconds, through OnTabChangeAnimation.
                iTween.ValueTo(gameObject, new System.Collections.Hashtable
                {
                    {"name", "TabChangeAnimation"},
                    {"from", rectTransform.sizeDelta.y},
                    {"to", IsActiveTab ? 96f : 86f},
                    {"time", 0.1f},
                    {"easetype", IsActiveTab ? iTween.EaseType.easeInSine : iTween.EaseType.easeOutSine},
                    {"onUpdate", "OnTabChangeAnimation"}
                });
            } else {
                OnTabChangeAnimation(IsActiveTab ? 96 : 86);
            }

            // The active tab cannot be pressed again; OnTabTap also checks this.
            canvasGroup.interactable = !IsActiveTab;
        }

        public void OnTabChangeAnimation(float newValue)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, newValue);
        }

        public void UpdateHighlight(bool canHighlight)
        {
            // The active tab never pulses, even when its upgrade is affordable.
            if (!IsActiveTab && canHighlight)
            {
                StartHighlight();
            } else
            {
                StopHighlight();
            }
        }

        public void StartHighlight()
        {
            if (!setupDetails.HighlightEnabled) return;

            StopHighlight();
            // StopHighlight has just reset image.color to ThemeColor, so the pulse always starts
            // from the theme color rather than from a mid-tween color.
            iTween.ValueTo(gameObject, new System.Collections.Hashtable
            {
                {"name", "HighlightAnim"},
                {"from", image.color},
                {"to", image.color * setupDetails.HighlightColor},
                {"time", setupDetails.HighlightSpeed},
                {"easetype", setupDetails.HighlightEaseType},
                {"looptype", "pingPong"},
                {"onUpdate", "UpdateColor"}
            });
            notificationIcon.SetActive(true);
        }

        private void UpdateColor(Color color)
        {
            image.color = color;
        }
        public void StopHighlight()
        {
            if (!setupDetails.HighlightEnabled) return;

            iTween.StopByName(gameObject, "HighlightAnim");
            image.color = setupDetails.ThemeColor;
            notificationIcon.SetActive(false);
        }

        public void OnTabTap()
        {
            if (!IsActiveTab && !IsDisabled)
            {
                // Invoked without a null check, so onTabChange must be assigned before the tab can
                // be tapped.
                onTabChange(this);
            }
        }
        
        public int GetId()
        {
            return setupDetails.Id;
        }

        /// <summary>
        /// A hidden tab stays in the owner's list and keeps its Index.
        /// </summary>
        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }
    }
}
