/*
 * Base for scene-wide managers. Instance is looked up on first use (subclasses declare their own
 * Awake, so nothing is registered there) and again once the cached object is destroyed, e.g. after
 * a scene reload; it is null while no such object is active. Each instance gets its Init call
 * once, on the first lookup that finds it, which for the others is their Awake.
 */
using UnityEngine;

namespace GarnoNo
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;
        private bool isInitialized;

        public static T Instance
        {
            get
            {
                // Unity's == also treats a destroyed object as null.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance != null && !instance.isInitialized)
                    {
                        instance.isInitialized = true;
                        instance.Init();
                    }
                }
                return instance;
            }
        }

        // Unity calls this only on subclasses that declare no Awake: those are set up as the scene
        // starts.
        private void Awake()
        {
            _ = Instance;
        }

        public virtual void Init()
        {
        }
    }
}
