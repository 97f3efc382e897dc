/*
 * ScriptableObject asset with the tuning an UpgradeableItem reads: its PlayerPrefs key, starting
 * and maximum level, price base and growth, power base and step, and the thresholds that double
 * linear power growth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Economy
{
    [Serializable]
    public class UpgradeableItemSetup : ScriptableObject
    {
        public string SaveKey;
        public bool IsPowerExponential;

        [Header("Settings")]
        public int DefaultLevel = -1;
        public int MaxLevel = 10;
        public float PriceBaseValue = 100;
        public float PriceMultiplier = 1.1f;

        public float PowerBaseValue = 100;
        public float PowerIncreaseValue = 100;

        public string TextFormat = "{0}";

        /// <summary>
        /// Levels at which the linear power increment doubles; keep them ascending.
        /// </summary>
        public List<int> PowerMultiplierLevels;
        public List<BlockUpgradeDetails> BlockUpgradeDetails;
    }

    [Serializable]
    public class BlockUpgradeDetails
    {
        public int BlockObjectLevel;
        public int RequiredUserLevel;
    }
}
