// Stand-in for Unity's player loop. These are the host's entry points into the engine stand-in: Reset, Step, Run, LoadFirstScene, Quit.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        // A fresh engine: no objects, pending calls, coroutines, time, input or loaded scene (PlayerPrefs stay).
        public static void Reset()
        {
            Engine.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            Physics2D.Reset();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Social.Reset();
        }

        // One frame of 1/60 s in Unity's order.
        public static void Step()
        {
            Engine.inFrame = true;
            try
            {
                Time.BeginFrame(FrameTime);
                Input.BeginFrame();
                Engine.RunPendingStarts();
                while (Time.NextFixedStep())
                {
                    Engine.Broadcast("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    Coroutines.Run(Coroutines.Wait.FixedUpdate);
                }
                Time.EndFixedSteps();
                Engine.RunPendingStarts();
                Engine.Broadcast("Update");
                Coroutines.RunTimed();
                Invokes.Run();
                Engine.Broadcast("LateUpdate");
                Coroutines.Run(Coroutines.Wait.EndOfFrame);
                Engine.RunPendingDestroys();
                SceneManager.RunPendingLoad();
            }
            finally
            {
                Engine.inFrame = false;
            }
        }

        // Steps frames for that many unscaled seconds.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        // Loads a scene through the registered builder at once (the first scene of a run).
        public static void LoadFirstScene(string name) => SceneManager.LoadNow(name, LoadSceneMode.Single);

        // OnApplicationQuit on every active behaviour.
        public static void Quit() => Engine.Broadcast("OnApplicationQuit");
    }
}
