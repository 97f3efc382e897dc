// Stand-in for the GameAnalytics SDK: each call is logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialized");
        }

        /// <summary>
        /// Events are only logged here and never sent, as the real SDK would send them.
        /// </summary>
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01 + " score " + score);
        }
    }
}
