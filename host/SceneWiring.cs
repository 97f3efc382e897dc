// What the scene and prefab files did for the game scene: objects made with their components,
// and each serialized reference that the files would have set pointed at an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SceneWiring
{
    /// <summary>
    /// DeclaredOnly returns only the fields a class declares itself, so FindField and Wire walk
    /// BaseType by hand to reach private fields declared on base classes.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // One object of each of these types lives in the scene; fields of that type point at it.
    readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();

    // Made by Make and wired by Finish, once every shared object exists.
    readonly List<Component> unwired = new List<Component>();

    // Components that a script reads from its own object (GetComponent, RGMonoBehaviour's getters).
    static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>
    {
        { typeof(RoadObject), new[] { typeof(SpriteRenderer) } },
        { typeof(Car), new[] { typeof(SpriteRenderer), typeof(Rigidbody2D) } },
        { typeof(Pin), new[] { typeof(SpriteRenderer) } },
        { typeof(Rope), new[] { typeof(SpriteRenderer) } },
        { typeof(RubyItem), new[] { typeof(Animator) } },
        { typeof(WheelTrail), new[] { typeof(TrailRenderer) } },
        { typeof(SoundObject), new[] { typeof(AudioSource) } },
        { typeof(PinJoint), new[] { typeof(Rigidbody2D), typeof(HingeJoint2D) } },
        { typeof(SpeedParticle), new[] { typeof(ParticleSystem) } },
        { typeof(GarnoNo.RubyFlow.Ruby), new[] { typeof(ParticleSystem) } },
        { typeof(UIRubyPiece), new[] { typeof(Image), typeof(Rigidbody2D) } },
        { typeof(DailyRewardButton), new[] { typeof(Animator), typeof(Button) } },
        { typeof(LoadingIndicator), new[] { typeof(Image) } },
        { typeof(PerfectLightHandler), new[] { typeof(Image) } },
        { typeof(MenuCarAnimationHandler), new[] { typeof(Image) } },
        { typeof(BannerBackgroundHandler), new[] { typeof(Image) } },
        { typeof(EndGameScript), new[] { typeof(CanvasGroup) } },
        { typeof(ContinuePanel), new[] { typeof(CanvasGroup) } },
        { typeof(EndRaceScript), new[] { typeof(CanvasGroup) } },
        { typeof(PerfectText), new[] { typeof(TextMeshProUGUI) } },
        { typeof(MarketHandler), new[] { typeof(ScrollRect) } },
        { typeof(MenuButtonItem), new[] { typeof(Button) } },
        { typeof(MarketBuyButton), new[] { typeof(Button) } },
        { typeof(MarketCarItem), new[] { typeof(Button) } },
        { typeof(RubyBonusButton), new[] { typeof(Button) } },
        { typeof(ButtonPressSoundHandler), new[] { typeof(Button) } },
        { typeof(GarnoNo.RubyFlowHandler), new[] { typeof(Canvas) } },
        { typeof(GarnoNo.CustomConsentDialog.CustomConsentDialogLinkHandler), new[] { typeof(TextMeshProUGUI) } },
    };

    /// <summary>
    /// The key is the exact runtime type, so a later call with the same type replaces the earlier
    /// object. MakeValue then hands this object to any field whose type it is an instance of.
    /// </summary>
    public T Shared<T>(T component) where T : Component
    {
        shared[component.GetType()] = component;
        return component;
    }

    public GameObject Object(string name, Transform parent = null, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new object's local position, rotation and scale instead of
            // its world values.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // Adds the component with the ones it requires, then fills its unset references.
    public T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    public Component Add(GameObject go, Type type, int depth = 0, bool wire = true)
    {
        // Matching by IsAssignableFrom gives a subclass of a listed type that type's companions
        // too. Only the missing ones are added, so calling Add again on the same object adds no
        // duplicates.
        foreach (var pair in Companions.Where(p => p.Key.IsAssignableFrom(type)))
        {
            foreach (var companion in pair.Value.Where(c => go.GetComponent(c) == null))
            {
                go.AddComponent(companion);
            }
        }
        foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
        {
            // RequireComponent holds up to three types, and unused slots are null. Each missing
            // required type is added through Add, so it gets its own companions, data and wiring
            // at the same depth.
            foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
            {
                if (required != null && go.GetComponent(required) == null)
                {
                    Add(go, required, depth);
                }
            }
        }
        // An existing component of the type is reused, so Add on an object that already has it
        // still fills and wires that component.
        var component = go.GetComponent(type) ?? go.AddComponent(type);
        if (component is Selectable selectable && selectable.targetGraphic == null)
        {
            // A Selectable without a target graphic gets the object's own Graphic, or a new Image
            // when it has none.
            selectable.targetGraphic = go.GetComponent<Graphic>() ?? go.AddComponent<Image>();
        }
        // This runs before wiring, and Wire skips fields that already hold a value, so anything
        // set here is kept.
        AssetData.FillFromFile(component);
        if (wire)
        {
            Wire(component, depth);
        }
        else
        {
            // Deferred components wait for Finish, so their references can reach shared objects
            // that are made later.
            unwired.Add(component);
        }
        return component;
    }

    // A scene object whose references are filled by Finish; shared when its type is a singleton.
    public T Make<T>(string name, Transform parent = null) where T : Component
    {
        bool ui = typeof(UnityEngine.UI.Graphic).IsAssignableFrom(typeof(T)) || parent is RectTransform;
        return Make<T>(Object(name, parent, ui));
    }

    public T Make<T>(GameObject go) where T : Component
    {
        var component = (T)Add(go, typeof(T), 0, false);
        // Types from the assembly that declares UnityEngine.Object are never shared. A singleton
        // type always takes the entry, and any other type keeps only its first object. For
        // example, of two Make<Pin> calls only the first Pin is registered.
        if (typeof(T).Assembly != typeof(Object).Assembly && (IsSingleton(typeof(T)) || !shared.ContainsKey(typeof(T))))
        {
            shared[typeof(T)] = component;
        }
        return component;
    }

    static bool IsSingleton(Type type)
    {
        // The walk goes up the base types looking for a constructed MonoSingleton<>, so a subclass
        // of a singleton counts as one too.
        for (var t = type; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MonoSingleton<>)) return true;
        }
        return false;
    }

    // A prefab template, wired at once: its references stay inside it.
    public T Prefab<T>(string name, bool ui = false) where T : Component
    {
        // This is wired at once instead of through Finish.
        var component = (T)Add(this.Object(name, null, ui), typeof(T));
        UnityEngine.Object.MakePrefab(component.gameObject);
        return component;
    }

    public void Finish()
    {
        // Wiring here calls Add only with wiring on, so nothing is appended to the list while it
        // is being enumerated. Clearing it afterwards makes a second Finish do nothing.
        foreach (var component in unwired)
        {
            Wire(component);
        }
        unwired.Clear();
    }

    public static void Set(object target, string field, object value)
    {
        // Fields are found by name on the type or any base class, private ones included. A name
        // found on none of them throws MissingFieldException.
        FindField(target.GetType(), field).SetValue(target, value);
    }

    public static object Get(object target, string field) => FindField(target.GetType(), field).GetValue(target);

    static FieldInfo FindField(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var field = t.GetField(name, Fields);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    static bool IsSerialized(FieldInfo field)
    {
        // Static, readonly, NonSerialized and delegate fields are left out. Of the rest, only
        // public fields and those marked SerializeField count.
        if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
        {
            return false;
        }
        return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
    }

    // Fills what the inspector would have: empty lists and serializable classes, placeholder art,
    // and a child object for each component reference (the scene-unique ones are shared).
    public void Wire(object target, int depth = 0)
    {
        // The walk stops below MonoBehaviour and ScriptableObject. It returns as soon as it
        // reaches a type from Unity's own assembly, so fields declared by engine types are never
        // filled.
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
        {
            if (t.Assembly == typeof(Object).Assembly)
            {
                return;
            }
            // Hidden fields are set by code, not in the inspector.
            foreach (var field in t.GetFields(Fields).Where(f => IsSerialized(f) && !f.IsDefined(typeof(HideInInspector), true)))
            {
                var value = field.GetValue(target);
                // Unity objects use their own inequality operator, so a destroyed object counts as
                // unset. Other values only count as unset when they are null.
                if (value is Object unityObject ? unityObject != null : value != null)
                {
                    continue;
                }
                var made = MakeValue(target as Component, field, depth);
                // When no value can be made, the field stays null.
                if (made != null)
                {
                    field.SetValue(target, made);
                }
            }
        }
    }

    object MakeValue(Component owner, FieldInfo field, int depth)
    {
        var type = field.FieldType;
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (typeof(IList).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
        // Placeholder sprites and clips take the field's name, which tells them apart.
        if (type == typeof(Sprite)) return new Sprite(field.Name);
        if (type == typeof(AudioClip)) return new AudioClip(field.Name);
        if (type == typeof(Material)) return new Material();
        if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
        if (typeof(Object).IsAssignableFrom(type))
        {
            // Fields inside plain serializable classes have no owner, so they get no objects. The
            // depth cap ends chains of references: objects are made down to depth 5, and from
            // there on the fields stay null. Only components and GameObjects are made.
            if (owner == null || depth > 4 || type.IsAbstract || !(typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)))
            {
                return null;
            }
            // This takes the first shared object of a matching type, so a field typed as a base
            // class can get a shared subclass.
            var match = shared.Values.FirstOrDefault(c => type.IsInstanceOfType(c));
            if (match != null)
            {
                return match;
            }
            bool ui = owner.transform is RectTransform;
            // The child is named after the field and sits under the owner. It is a UI object when
            // the owner has a RectTransform.
            var child = this.Object(field.Name, owner.transform, ui);
            if (type == typeof(GameObject)) return child;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return child.transform;
            var component = Add(child, type, depth + 1);
            // The checks match both Template and template, and both Prefab and prefab. Popups and
            // those fields are detached from the owner and turned into prefabs.
            if (typeof(GarnoNo.Popup.PopupBase).IsAssignableFrom(type) || field.Name.Contains("emplate") || field.Name.Contains("refab"))
            {
                child.transform.SetParent(null, false);
                UnityEngine.Object.MakePrefab(child);
            }
            return component;
        }
        // Serializable reference types with a parameterless constructor are created and then wired
        // one level deeper.
        if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var value = Activator.CreateInstance(type);
            Wire(value, depth + 1);
            return value;
        }
        return null;
    }
}
