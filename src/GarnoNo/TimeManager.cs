/*
 * Gives game code scaled frame times: Unity's delta and fixed delta times multiplied by a global
 * static multiplier. Player and enemy variants apply their own multiplier on top, so slowing one
 * side leaves the other, and Unity's own timing, untouched.
 */
using UnityEngine;

namespace GarnoNo
{
    public class TimeManager
    {
        public static float DeltaTime
        {
            get { return Time.deltaTime * GeneralTimeMultiplier; }
        }

        public static float FixedDeltaTime
        {
            get { return Time.fixedDeltaTime * GeneralTimeMultiplier; }
        }


        public static float PlayerDeltaTime
        {
            // Multipliers stack: general 0.5 and player 0.5 make player time advance at a quarter
            // of Time.deltaTime.
            get { return DeltaTime * PlayerTimeMultiplier; }
        }

        public static float EnemyDeltaTime
        {
            get { return DeltaTime * EnemyTimeMultiplier; }
        }

        public static float GeneralTimeMultiplier = 1f;
        public static float EnemyTimeMultiplier = 1f;
        public static float PlayerTimeMultiplier = 1f;

        protected static TimeManager _instance;
        protected TimeManager() { }
        protected static TimeManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimeManager();
                }
                return _instance;
            }
        }

    }
}
