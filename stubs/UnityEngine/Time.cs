// Stand-in for UnityEngine.Time: the clocks the player loop advances (scaled, unscaled, fixed step).
namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, frameDelta, fixedClock;
        static bool inFixed;

        public static float time => inFixed ? fixedClock : frameTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Here this is the frame-start unscaled clock, so it does not change within a frame;
        /// Unity's reads real time at each call.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        internal static void Reset()
        {
            frameTime = frameDelta = fixedClock = 0f;
            inFixed = false;
            unscaledTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            unscaledDeltaTime = realDelta;
            unscaledTime += realDelta;
            // No maximumDeltaTime cap here; Unity clamps a long frame's delta (a third of a second
            // by default).
            frameDelta = realDelta * timeScale;
            frameTime += frameDelta;
        }

        // Advances the fixed clock by one step while it is behind the frame clock.
        internal static bool NextFixedStep()
        {
            if (fixedClock + fixedDeltaTime > frameTime + 1e-6f) return false;
            fixedClock += fixedDeltaTime;
            inFixed = true;
            return true;
        }

        internal static void EndFixedSteps() => inFixed = false;
    }
}
