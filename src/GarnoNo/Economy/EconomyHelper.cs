using System.Linq;
using UnityEngine;

namespace GarnoNo.Economy
{
    public class EconomyHelper : MonoSingleton<EconomyHelper>
    {
        [SerializeField] private EconomyDetail powerDetails;
        
        [SerializeField] private EconomyDetail priceDetails;

        public ulong GetPowerForLevel(int index, int level)
        {
            // Shifts the level by one and clamps at zero, so level 4 is evaluated as 5 and level
            // -3 as 0.
            return GetValue(index,powerDetails, Mathf.Max(level + 1, 0));
        }

        public ulong GetPriceForLevel(int index, int level)
        {
            return GetValue(index, priceDetails, Mathf.Max(level + 1, 0));
        }
        
        public ulong GetValue(int index, EconomyDetail detail,int level)
        {
            ulong value = 0;
            // Index 0 is the only entry whose formula starts from FirstBaseValue; every other
            // index starts from BaseValue. ElementAt throws if index is beyond EconomyValues.
            if (index == 0)
            {
                value = (ulong) FormulaHelper.CalculateValue(detail.EconomyValues.ElementAt(index), detail.FirstBaseValue,
                    level);
            }
            else
            {
                value = (ulong) FormulaHelper.CalculateValue(detail.EconomyValues.ElementAt(index), detail.BaseValue,
                    level);
            }

            // Floors the result at the level itself: a formula result of 2 at level 5 returns 5.
            value = value < (ulong) level ? (ulong) level : value;
            return value;
        }
    }
}
