// Stand-in for UnityEngine.SceneManagement: scenes are built by a builder the host registers; a load destroys what is not kept and calls the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub; Unity reports values in between while a load
        /// runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
        public bool isLoaded => SceneManager.loaded.Contains(name);
    }

    public static class SceneManager
    {
        static Action<string> builder;
        internal static readonly List<string> loaded = new List<string>();
        static readonly List<(string name, bool unload, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, bool, LoadSceneMode, AsyncOperation)>();
        static string activeScene = "";
        static string loadingScene;

        internal static string CurrentSceneName => loadingScene ?? activeScene;

        // Host hook: the builder creates a scene's objects in code, given the scene's name.
        public static void SetBuilder(Action<string> build) => builder = build;

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            activeScene = "";
            loadingScene = null;
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        // At the end of the frame; at once while the engine has run no frame and loaded no scene.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.inFrame && !Engine.sceneLoaded && Time.frameCount == 0) LoadNow(sceneName, mode);
            else pending.Add((sceneName, false, mode, null));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, false, mode, op));
            return op;
        }

        /// <summary>
        /// Unity refuses to unload the last loaded scene; this stub has no such check, so every
        /// loaded scene can be unloaded.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, true, LoadSceneMode.Additive, op));
            return op;
        }

        internal static void RunPendingLoad()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var p in due)
            {
                if (p.unload) Unload(p.name);
                else LoadNow(p.name, p.mode);
                if (p.op != null) p.op.isDone = true;
            }
        }

        static void Unload(string name)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.sceneName == name && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
            loaded.Remove(name);
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.objects.ToArray())
                    if (go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
                loaded.Clear();
                activeScene = name;
            }
            loaded.Add(name);
            if (builder == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene builder is set.");
                return;
            }
            Engine.loading = true;
            loadingScene = name;
            try { builder(name); }
            finally
            {
                Engine.loading = false;
                loadingScene = null;
                Engine.sceneLoaded = true;
            }
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || go.isAsset) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Engine.SyncBehaviour(mb, go.activeInHierarchy);
            }
        }
    }
}
