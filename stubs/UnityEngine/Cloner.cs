// Stand-in for Unity's Instantiate: clones a GameObject hierarchy, copying engine components' state and the fields Unity would serialize on scripts, re-pointing references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? position = null, Quaternion? rotation = null) where T : Object
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return (T)CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source.transform, map);
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            root.name = source.name + "(Clone)";

            Transform rt = root.transform, st = source.transform;
            if (position.HasValue)
            {
                rt.localPosition = position.Value;
                rt.localRotation = rotation.Value;
            }
            else if (worldStays)
            {
                rt.localPosition = st.position;
                rt.localRotation = st.rotation;
                rt.localScale = st.lossyScale;
            }
            if (parent != null) rt.SetParent(parent, worldStays || position.HasValue);
            Engine.Sync(root);
            return (T)map[original];
        }

        static GameObject CloneTree(Transform source, Dictionary<Object, Object> map)
        {
            GameObject from = source.gameObject;
            var go = new GameObject(from.name, source is RectTransform)
            {
                tag = from.tag,
                layer = from.layer,
                activeSelfField = from.activeSelfField,
            };
            map[from] = go;
            map[source] = go.transform;
            foreach (Component c in from.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.children)
            {
                GameObject childCopy = CloneTree(child, map);
                childCopy.transform.parentT = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Engine-declared fields are all copied; script-declared ones only if Unity would serialize them.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    if (!engine && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Arrays and lists of arrays or lists pass this check, though Unity does not serialize
            // nested collections on scripts.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == engineAssembly) return true;
            if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null script field of a [Serializable] class type stays null in the clone;
                // Unity's serializer would give the clone a fresh instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Delegate d: return Repoint(d, map);
            }
            // The copy takes the value's runtime type, so a derived instance stays derived; Unity
            // copies a plain script field as its declared type.
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 10) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)value) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (t.Assembly == typeof(object).Assembly) return value;
            if (t.IsValueType)
            {
                if (t.Assembly == engineAssembly) return value;
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            if (t.Assembly != engineAssembly && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        // A delegate bound to an object inside the clone is bound to its counterpart; others stay.
        static Delegate Repoint(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                if (single.Target is Object o && map.TryGetValue(o, out Object mapped))
                    part = Delegate.CreateDelegate(single.GetType(), mapped, single.Method);
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
