/*
 * Describes one collectible car and answers whether it is unlocked and how much progress it has
 * saved. Free cars are always unlocked, while daily-reward and subscription cars ask the shared
 * manager singletons on every read. Any other car reads its flag and its progress total from
 * PlayerPrefs once, then serves them from memory.
 */
using UnityEngine;

[System.Serializable]
public class CarSetup : ScriptableObject
{
    public Sprite Image;
    public Sprite PerfectImage;

    public CarUnlockType UnlockType;

    public string Key;
    public int ValueToUnlock;

    public int Id;
    public CarTypes Type;

    bool isUnlockedLoaded;
    bool isUnlocked;
    bool isAccumulatedValueLoaded;
    int accumulatedValue;

    public bool IsUnlocked
    {
        get
        {
            // The checks run in order. A daily-reward car unlocks once ClaimedCars reaches
            // ValueToUnlock, so 4 claimed against 5 stays locked and 5 unlocks.
            if (UnlockType == CarUnlockType.Default) return true;
            else if (UnlockType == CarUnlockType.DailyReward) return DailyRewardsManager.Instance.ClaimedCars >= ValueToUnlock;
            else if (UnlockType == CarUnlockType.VIP)
            {
                // These type checks come before the general subscription test, so these two cars
                // need an elapsed subscription period, not just an active one.
                if (Type == CarTypes.NeonCar)
                {
                    return GarnoNo.MonoSingleton<GarnoNo.PurchaseManager>.Instance.Has2WeeksSubscriptionPassed;
                }
                if (Type == CarTypes.RainbowCar)
                {
                    return GarnoNo.MonoSingleton<GarnoNo.PurchaseManager>.Instance.Has4WeeksSubscriptionPassed;
                }
                return CheckForVIPSubscription();
            }
            else
            {
                // The flag is read only on first access, under Key plus "Loaded", so Key "Cop"
                // gives "CopLoaded".
                if (!isUnlockedLoaded)
                {
                    isUnlockedLoaded = true;
                    isUnlocked = PlayerPrefs.GetInt(string.Format("{0}Loaded", Key), 0) == 1;
                }
                return isUnlocked;
            }
        }
        set
        {
            // Default cars skip the write because their getter returns true before any saved flag
            // is read.
            if (UnlockType != CarUnlockType.Default)
            {
                isUnlocked = value;
                PlayerPrefs.SetInt(string.Format("{0}Loaded", Key), value ? 1 : 0);
            }
        }
    }

    bool CheckForVIPSubscription()
    {
        return GarnoNo.MonoSingleton<GarnoNo.PurchaseManager>.Instance.IsSubActive ||
               GarnoNo.MonoSingleton<GarnoNo.PurchaseManager>.Instance.HasSubscriptionCharged;
    }

    public void UnlockVIP()
    {
        PlayerPrefs.SetInt("VIPCars", 1);
    }

    public int AccumulatedValue
    {
        get
        {
            // The total loads lazily, like the unlock flag, and the setter keeps the cache and the
            // saved value in step.
            if (!isAccumulatedValueLoaded)
            {
                isAccumulatedValueLoaded = true;
                accumulatedValue = PlayerPrefs.GetInt(string.Format("{0}AccumulatedValue", Key), 0);
            }
            return accumulatedValue;
        }
        set
        {
            accumulatedValue = value;
            PlayerPrefs.SetInt(string.Format("{0}AccumulatedValue", Key), value);
        }
    }
}
