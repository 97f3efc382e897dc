/*
 * Builds one TabItem per UpgradeManager entry and ties the tabs to the shared TabDetail panel.
 * Tabs are created in UpgradeInfo order, so tab index i always names UpgradeInfo[i], and the
 * selected index decides which upgrade the panel shows. The selected index is saved in PlayerPrefs
 * and restored in Awake and OnEnable. Setting OwnedAmount refreshes the panel and the tab pulses.
 * Tab changes, upgrade taps and ad requests go to listeners through OnTabChange, OnUpgrade and
 * OnWatchRewarded.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Upgrade
{
    public class UpgradeHandler : RGMonoBehaviour
    {
        private static string lastTabKey = "LastTabIndexKey";
        [SerializeField] private TabDetail tabDetail;
        [SerializeField] private GameObject tabObject;
        [SerializeField] private Transform tabParent;

        /// <summary>
        /// -1 means no tab offers the free ad upgrade.
        /// </summary>
        private int tabIndexWithFreeUpgradeBtn = -1;

        private double ownedAmount;
        public double OwnedAmount
        {
            get
            {
                return ownedAmount;
            }
            set
            {
                // Changes under 0.1 are ignored, so going from 100 to 100.05 triggers no refresh.
                // While the object is inactive, the value is stored but nothing is redrawn.
                if (System.Math.Abs(ownedAmount - value) < 0.1) return;
                ownedAmount = value;
                if (gameObject.activeInHierarchy)
                {
                    CurrencyUpdated();
                }
            }
        }
        public int TabCount => tabList.Count;

        public UnityAction<int, bool> OnUpgrade;
        public UnityAction<int> OnTabChange;
        public UnityAction OnWatchRewarded;
        
        private int lastSelectedIndex;
        private List<TabItem> tabList;

        private bool isTutorial;

        void Awake()
        {
            tabList = new List<TabItem>();

            // Each upgrade is initialized before its tab is built from its Setup.
            foreach (UpgradeUserDetail upgradeDetail in UpgradeManager.Instance.UpgradeInfo)
            {
                upgradeDetail.Init();
                
                var tabItem = Instantiate(tabObject).GetComponent<TabItem>();
                // Passing false keeps the prefab's local layout instead of its world position.
                tabItem.transform.SetParent(tabParent, false);
                tabItem.onTabChange += OnTabChangeEvent;
                tabItem.transform.localScale = Vector3.one;
                // The count before adding gives 0, 1, 2 and so on, matching UpgradeInfo order.
                tabItem.Index = tabList.Count;
                tabItem.CompleteSetup(upgradeDetail.Setup);

                tabList.Add(tabItem);
            }
            lastSelectedIndex = PlayerPrefs.GetInt(lastTabKey, 0);
            ChangeTabManually(lastSelectedIndex);
            CurrencyUpdated();
        }

        void Start()
        {
            // += adds the current value of OnWatchRewarded, so handlers assigned to that field
            // after Start are not called from the panel.
            tabDetail.OnUpgrade += OnUpgradeItem;
            tabDetail.OnWatchRewardedAd += OnWatchRewarded;
        }

        public void CurrencyUpdated()
        {
            UpdateTabDetailPanel();
            var index = 0;
            foreach (TabItem tabItem in tabList)
            {
                var upgradeDetails = UpgradeManager.Instance.UpgradeInfo[index];
                // A tab pulses when its price is at most the owned amount and the upgrade is not
                // completed; a price of 100 with 100 owned pulses.
                tabItem.UpdateHighlight(upgradeDetails.GetCurrentPrice() <= OwnedAmount && !upgradeDetails.IsCompleted());
                index++;
            }
        }

        /// <summary>
        /// Unity runs OnEnable right after Awake on first activation, so restoring the tab twice
        /// there does no harm.
        /// </summary>
        public void OnEnable()
        {
            lastSelectedIndex = PlayerPrefs.GetInt(lastTabKey, 0);
            ChangeTabManually(lastSelectedIndex);
        }

        public void ChangeTabManually(int index)
        {
            lastSelectedIndex = index;
            foreach (TabItem tabItem in tabList)
            {
                // false snaps the heights without a tween.
                tabItem.TabChanged(index, false);
            }
            UpdateTabDetailPanel();
        }

        public void OnTabChangeEvent(TabItem itemSelected)
        {
            lastSelectedIndex = itemSelected.Index;
            PlayerPrefs.SetInt(lastTabKey, lastSelectedIndex);
            var index = 0;
            foreach (TabItem tabItem in tabList)
            {
                tabItem.TabChanged(itemSelected.Index);
                var upgradeDetails = UpgradeManager.Instance.UpgradeInfo[index];
                tabItem.UpdateHighlight(upgradeDetails.GetCurrentPrice() <= OwnedAmount && !upgradeDetails.IsCompleted());
                index++;
            }
            
            // Only the tab stored by ChangeUpgradeButton shows the ad button; selecting any other
            // tab clears ad mode.
            if (itemSelected.Index == tabIndexWithFreeUpgradeBtn)
            {
                tabDetail.ChangeUpgradeButton(true, ownedAmount, UpgradeManager.Instance.UpgradeInfo[lastSelectedIndex]);
            } else
            {
                tabDetail.ChangeUpgradeButton(false, ownedAmount, UpgradeManager.Instance.UpgradeInfo[lastSelectedIndex]);
            }
            // Redraws the panel, which re-applies the WatchAd state just set.
            UpdateTabDetailPanel();
            if (OnTabChange != null)
            {
                OnTabChange(lastSelectedIndex);
            }
        }

        public void OnUpgradeItem(TabDetail itemUpgraded, bool isFree)
        {
            // Any upgrade tap, paid or free, marks the tutorial as done.
            PlayerPrefs.SetInt("UpgradeTutorialKey", 1);
            if (OnUpgrade != null)
            {
                // Reports the upgrade's Setup.Id rather than the tab index.
                OnUpgrade(UpgradeManager.Instance.UpgradeInfo.List.ElementAt(lastSelectedIndex).Setup.Id, isFree);
            }
        }

        public void UpdateTabDetailPanel()
        {
            tabDetail.UpdateUI(OwnedAmount, UpgradeManager.Instance.UpgradeInfo[lastSelectedIndex]);
        }

        /// <summary>
        /// Only the first tab with a matching id is hidden.
        /// </summary>
        public void HideTabWithId(int id)
        {
            foreach(TabItem tab in tabList)
            {
                if (tab.GetId() == id)
                {
                    tab.Deactivate();
                    break;
                }
            }
        }

        public void ShowWithId(int id)
        {
            foreach (TabItem tab in tabList)
            {
                if (tab.GetId() == id)
                {
                    tab.Activate();
                    break;
                }
            }
        }
        
        public void ChangeUpgradeButton(bool watchAd, int tabIndex = -1)
        {
            // The tab is stored whatever watchAd is, so switching to it later always shows the ad
            // button; passing -1 clears it.
            tabIndexWithFreeUpgradeBtn = tabIndex;
            if (watchAd && lastSelectedIndex == tabIndex)
            {
                tabDetail.ChangeUpgradeButton(true, ownedAmount, UpgradeManager.Instance.UpgradeInfo[lastSelectedIndex]);
            } else
            {
                tabDetail.ChangeUpgradeButton(false, ownedAmount, UpgradeManager.Instance.UpgradeInfo[lastSelectedIndex]);
            }
            UpdateTabDetailPanel();
        }
    }
}
