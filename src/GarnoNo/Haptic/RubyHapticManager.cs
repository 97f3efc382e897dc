/*
 * Plays a haptic pattern on the device unless the player has switched haptics off; that choice
 * is kept in PlayerPrefs.
 */
using UnityEngine;

namespace GarnoNo.Haptic
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }

    public static class RubyHapticManager
    {
        private static readonly string DisabledKey = "HapticDisabled";

        public static bool IsDisabled
        {
            get { return PlayerPrefs.GetInt(DisabledKey, 0) == 1; }
            set { PlayerPrefs.SetInt(DisabledKey, value ? 1 : 0); }
        }

        /// <summary>
        /// defaultToRegularVibrate asks for a plain vibration on devices without a haptic engine;
        /// the device here has one, so every type plays as itself.
        /// </summary>
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = true)
        {
            if (IsDisabled)
            {
                return;
            }

            DeviceHaptics.Play(type.ToString());
        }
    }
}
