/*
 * Serializable setup for one upgrade, extending the economy's upgradeable item setup with a tab
 * icon, name, description, theme colour, numeric Id and highlight tween settings for the
 * inspector.
 */
using GarnoNo.Economy;
using System;
using UnityEngine;

namespace GarnoNo.Upgrade
{
    [Serializable]
    public class UpgradeInfo : UpgradeableItemSetup
    {
        [Header("UI")]
        public Sprite TabIcon;
        public string Name;
        public string Description;
        public Color ThemeColor;
        /// <summary>
        /// UpgradeManager.GetUpgradeWithId matches against this value.
        /// </summary>
        public int Id;

        #region Highlight

        [Header("Highlight")]
        public bool HighlightEnabled = true;
        public Color HighlightColor = new Color(0.8f, 0.8f, 0.8f, 1f);

        public float HighlightSpeed = 0.25f;
        public iTween.EaseType HighlightEaseType = iTween.EaseType.easeInOutSine;

        #endregion
    }
}
