// Stand-in for Unity's native player core: the registry of live objects and the life-cycle calls (Awake, OnEnable, Start, OnDisable, OnDestroy) made by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Joint2D> joints = new List<Joint2D>();
        internal static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        internal static bool loading;
        internal static bool inFrame;
        internal static bool sceneLoaded;
        internal static int nextId = 1;

        static readonly Dictionary<(Type, string), (MethodInfo, int)[]> methodCache = new Dictionary<(Type, string), (MethodInfo, int)[]>();

        // Every object of the old engine reads as destroyed (== null); no callbacks run.
        internal static void Reset()
        {
            foreach (GameObject go in objects.Concat(assets))
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            assets.Clear();
            behaviours.Clear();
            bodies.Clear();
            colliders.Clear();
            joints.Clear();
            pendingDestroys.Clear();
            loading = false;
            inFrame = false;
            sceneLoaded = false;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Rigidbody2D rb) bodies.Add(rb);
            else if (c is Collider2D col) colliders.Add(col);
            else if (c is Joint2D joint) joints.Add(joint);
        }

        internal static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Remove(mb);
            else if (c is Rigidbody2D rb) bodies.Remove(rb);
            else if (c is Collider2D col) colliders.Remove(col);
            else if (c is Joint2D joint) joints.Remove(joint);
        }

        // Brings every behaviour under root in line with its object's activity: Awake on first activity,
        // OnEnable/OnDisable when "active and enabled" changes; coroutines stop on inactive objects.
        internal static void Sync(GameObject root)
        {
            if (loading || root.isAsset || root.destroyed) return;
            SyncTree(root.transform);
        }

        static void SyncTree(Transform t)
        {
            GameObject go = t.gameObject;
            if (go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) SyncBehaviour(mb, active);
            }
            foreach (Transform child in t.children.ToArray()) SyncTree(child);
        }

        internal static void SyncBehaviour(MonoBehaviour mb, bool active)
        {
            if (loading || mb.destroyed || mb.gameObject.isAsset) return;
            if (!active)
            {
                Coroutines.StopAll(mb);
                if (mb.onEnabled)
                {
                    mb.onEnabled = false;
                    SendLifeCycle(mb, "OnDisable");
                }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendLifeCycle(mb, "Awake");
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            bool want = mb.enabled;
            if (want && !mb.onEnabled)
            {
                mb.onEnabled = true;
                SendLifeCycle(mb, "OnEnable");
            }
            else if (!want && mb.onEnabled)
            {
                mb.onEnabled = false;
                SendLifeCycle(mb, "OnDisable");
            }
        }

        internal static void SendLifeCycle(MonoBehaviour mb, string message) => Call(mb, message, null, false);

        // Calls a message method by name (public or private, on the class or its bases); returns whether one was found.
        internal static bool Call(Object target, string name, object arg = null, bool hasArg = false)
        {
            (MethodInfo method, int count) = FindMethod(target.GetType(), name, hasArg);
            if (method == null) return false;
            try
            {
                object result = method.Invoke(target, count == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static void LogException(Exception e) => Debug.LogError(e.ToString());

        // The overload taking the argument (or none) is preferred; messages take at most one parameter.
        static (MethodInfo, int) FindMethod(Type type, string name, bool hasArg)
        {
            if (!methodCache.TryGetValue((type, name), out (MethodInfo, int)[] found))
            {
                var list = new List<(MethodInfo, int)>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int count = m.GetParameters().Length;
                        if (m.Name == name && count <= 1 && !m.IsGenericMethodDefinition) list.Add((m, count));
                    }
                }
                found = list.ToArray();
                methodCache[(type, name)] = found;
            }
            foreach (var entry in found)
                if (entry.Item2 == (hasArg ? 1 : 0)) return entry;
            return found.Length > 0 ? found[0] : (null, 0);
        }

        // Destroys an object now: OnDisable/OnDestroy, then it reads as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            // Any object that is neither a GameObject nor a component is only marked destroyed
            // here and gets no OnDisable or OnDestroy call, whereas Unity sends both of these to a
            // ScriptableObject it destroys.
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not allowed.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go.transform, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed)
                    {
                        mb.onEnabled = false;
                        SendLifeCycle(mb, "OnDisable");
                    }
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        mb.awoken = false;
                        SendLifeCycle(mb, "OnDestroy");
                    }
            Transform parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform);
            go.transform.parentT = null;
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    Unregister(c);
                    if (c is MonoBehaviour mb) Coroutines.Forget(mb);
                }
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children) Collect(child, into);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnabled)
                {
                    mb.onEnabled = false;
                    SendLifeCycle(mb, "OnDisable");
                }
                if (mb.awoken) SendLifeCycle(mb, "OnDestroy");
                Coroutines.Forget(mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            Unregister(c);
        }

        internal static void RunPendingDestroys()
        {
            foreach (var pending in pendingDestroys.ToArray())
            {
                if (pending.due > Time.time) continue;
                pendingDestroys.Remove(pending);
                DestroyNow(pending.obj);
            }
        }

        // Start for every active, enabled behaviour not started yet.
        internal static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !mb.onEnabled || mb.destroyed) continue;
                mb.started = true;
                SendLifeCycle(mb, "Start");
            }
        }

        internal static void Broadcast(string message, object arg = null, bool hasArg = false)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started || !mb.onEnabled || mb.destroyed) continue;
                Call(mb, message, arg, hasArg);
            }
        }
    }
}
