// Stand-in for UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only ==, != and the bool conversion treat a destroyed object as null. Equals and GetHashCode
    /// are not overridden, so they compare and hash by reference identity, unlike Unity's Object,
    /// which overrides both.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal string objName = "";
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal readonly int instanceId = Engine.nextId++;

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : objName;
            set
            {
                if (this is Component c && c.gameObject != null) c.gameObject.name = value;
                else objName = value;
            }
        }

        public int GetInstanceID() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Instantiate(original, null, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        // Happens at the end of the frame (or after the delay, on scaled time).
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T asT) result.Add(asT);
                foreach (Component c in go.components)
                    if (c is T t) result.Add(t);
            }
            return result.ToArray();
        }

        // Host-only hook: the object and its children become a prefab asset (no life-cycle calls, not found, kept across loads).
        public static void MakePrefab(GameObject go)
        {
            foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true))
            {
                GameObject g = t.gameObject;
                g.isAsset = true;
                Engine.objects.Remove(g);
                Engine.assets.Add(g);
                foreach (Component c in g.components)
                {
                    Engine.Unregister(c);
                    if (c is MonoBehaviour mb) Coroutines.Forget(mb);
                }
            }
        }
    }
}
