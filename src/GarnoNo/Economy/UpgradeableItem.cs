/*
 * Tracks one upgradeable item's level, stored in PlayerPrefs under Setup.SaveKey, and derives its
 * price and power from the Setup asset. The level loads lazily, on the first CurrentLevel read or
 * through Init. Every level change is saved at once and marks price and power dirty. Price and
 * power are cached and recomputed only when dirty. Linear power doubles its increment for each
 * threshold in Setup.PowerMultiplierLevels already passed.
 */
using System;
using System.Linq;
using UnityEngine;

namespace GarnoNo.Economy
{
    [Serializable]
    public class UpgradeableItem<T> where T : UpgradeableItemSetup
    {
        public T Setup;
        private bool isLoaded;
        protected int currentLevel;
        protected double maxPower;
        protected double currentPower;
        protected double currentPrice;

        protected bool isDirtyMaxPower = true;
        protected bool isDirtyPower = true;
        protected bool isDirtyPrice = true;

        public int CurrentLevel
        {
            get
            {
                // The first read loads the saved level or Setup.DefaultLevel and writes it back
                // through the setter, so Setup must be assigned before this.
                if (!isLoaded)
                {
                    this.CurrentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
                    isLoaded = true;
                    isDirtyPower = true;
                    isDirtyPrice = true;
                }
                return currentLevel;
            }
            private set
            {
                currentLevel = value;
                isDirtyMaxPower = true;
                isDirtyPower = true;
                isDirtyPrice = true;
                PlayerPrefs.SetInt(Setup.SaveKey, currentLevel);
            }
        }

        public int Index
        {
            get; set;
        }


        public void IncreaseLevel()
        {
            CurrentLevel++;
        }

        public void ResetLevel()
        {
            this.CurrentLevel = 0;
        }

        public virtual double GetCurrentPrice()
        {
            if (isDirtyPrice)
            {
                // A level of -1, the setup default, is priced as level 0.
                currentPrice = GetValue(Setup.PriceBaseValue, Setup.PriceMultiplier,
                CurrentLevel == -1 ? 0 : CurrentLevel);
                isDirtyPrice = false;
            }
            return currentPrice;
        }

        public virtual double GetCurrentPower()
        {

            if (isDirtyPower)
            {
                if (Setup.IsPowerExponential)
                {
                    currentPower = GetValue(Setup.PowerBaseValue, Setup.PowerIncreaseValue, this.CurrentLevel == -1 ? 0 : this.CurrentLevel);
                }
                else
                {
                    int multiplier = 1;
                    if (Setup.PowerMultiplierLevels.Count > 0)
                    {
                        int index = this.GetTargetPowerMultiplierIndex();

                        multiplier = (int)Mathf.Pow(2, index);
                    }
                    // Example with base 100, increase 100, thresholds 5 and 10, and level 6: one
                    // threshold is passed, so the multiplier is 2 and power is 100 + 200 × 6 =
                    // 1300.
                    currentPower = Setup.PowerBaseValue + (Setup.PowerIncreaseValue * multiplier) * Mathf.Max(this.CurrentLevel, 0);
                }
                
                isDirtyPower = false;
            }
            return currentPower;
        }

        public virtual double GetMaxPower()
        {

            if (isDirtyMaxPower)
            {
                int multiplier = 1;
                if (Setup.PowerMultiplierLevels.Count > 0)
                {
                    int index = this.GetTargetPowerMultiplierIndex();

                    multiplier = (int)Mathf.Pow(2, index);
                }

                // Uses the multiplier for the current level, not for MaxLevel, and is cached until
                // the level changes.
                maxPower = Setup.PowerBaseValue + (Setup.PowerIncreaseValue * multiplier)
                                        * Mathf.Max(Setup.MaxLevel, 0);
                isDirtyMaxPower = false;
            }
            return maxPower;
        }

        private double GetValue(float baseValue, float multiplier, int level)
        {
            double curValue = FormulaHelper.CalculateValue(baseValue, multiplier, level);

            // Never returns less than the level itself, whatever FormulaHelper.CalculateValue
            // yields.
            curValue = curValue < level ? level : curValue;
            return curValue;
        }

        public int GetTargetPowerMultiplierIndex()
        {
            int pos = Setup.PowerMultiplierLevels.Count;

            for (int i = 0; i < Setup.PowerMultiplierLevels.Count; i++)
            {
                // Returns the index of the first threshold above level + 1, which is the number of
                // thresholds reached, or the list count once all are reached; this count holds
                // only for an ascending list.
                if (this.CurrentLevel + 1 < Setup.PowerMultiplierLevels.ElementAt(i))
                {
                    pos = i;
                    break;
                }
            }
            return pos;
        }

        public bool IsCompleted()
        {
            // Levels run from 0, so MaxLevel 10 is complete at level 9.
            return this.CurrentLevel >= (Setup.MaxLevel - 1);
        }

        public void Init()
        {
            if (!isLoaded)
            {
                // Loads straight into the field, so unlike the first CurrentLevel read nothing is
                // written back to PlayerPrefs.
                this.currentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
                this.isLoaded = true;
            }
            isDirtyPower = true;
            isDirtyPrice = true;

        }

    }
}
