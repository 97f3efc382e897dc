// Stand-in for the iTween tweening library: a working tween engine, one iTween component on the target per tween, run by its Update; callbacks go by method name through SendMessage.
using System;
using System.Collections;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
    private enum Kind { Value, Move, Scale, Rotate, Shake }

    private Kind kind;
    private Hashtable args;
    private string tweenName;
    private float time, delayLeft, elapsed;
    private EaseType easeType;
    private LoopType loopType;
    private bool isLocal, ignoreTimeScale, fixedEnds, started, stopped;
    private object from, to;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable(args.Length / 2);
        // An odd count silently drops the last argument here; iTween logs an error and returns
        // null instead.
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// iTween logs an error and starts nothing when ValueTo lacks onupdate, from or to; this stub
    /// has none of these checks.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value);
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Move);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Scale);
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Rotate);
    public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, args, Kind.Shake);

    // Jumps to the given scale at once and tweens back to the scale the object had.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Scale);
        Vector3 original = target.transform.localScale;
        Vector3 start = tween.TargetVector(original, "scale");
        target.transform.localScale = start;
        tween.from = start;
        tween.to = original;
        tween.fixedEnds = true;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            tween.Kill();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween.tweenName == name)
                tween.Kill();
        }
    }

    private static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        var clean = new Hashtable();
        foreach (DictionaryEntry entry in args)
            clean[entry.Key is string key ? key.ToLowerInvariant() : entry.Key] = entry.Value;

        // Each call adds a new component and leaves any running tween of the same kind alone, so
        // both act on the object at once; iTween's conflict check replaces the older tween of that
        // kind.
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = clean;
        tween.tweenName = clean["name"] as string;
        // Only time sets the duration: a speed key, which iTween turns into a duration from the
        // distance, is ignored here.
        tween.time = clean.ContainsKey("time") ? Convert.ToSingle(clean["time"]) : 1f;
        tween.delayLeft = clean.ContainsKey("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
        tween.easeType = ParseEnum(clean["easetype"], EaseType.easeOutExpo);
        tween.loopType = ParseEnum(clean["looptype"], LoopType.none);
        tween.isLocal = clean["islocal"] is bool local && local;
        tween.ignoreTimeScale = clean["ignoretimescale"] is bool ignore && ignore;
        if (kind == Kind.Value)
        {
            tween.from = clean["from"];
            tween.to = clean["to"];
            if (tween.from is IConvertible)
            {
                tween.from = Convert.ToSingle(tween.from);
                tween.to = Convert.ToSingle(tween.to);
            }
        }
        return tween;
    }

    private static T ParseEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T typed)
            return typed;
        if (value is string text && Enum.TryParse(text, true, out T parsed))
            return parsed;
        return fallback;
    }

    private void Kill()
    {
        stopped = true;
        Destroy(this);
    }

    private void Update()
    {
        if (stopped)
            return;
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            delayLeft -= dt;
            if (delayLeft > 0f)
                return;
            started = true;
            Begin();
            if (stopped)
                return;
        }

        elapsed += dt;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        object value = Interpolate(from, to, Ease(easeType, t));
        Apply(value, t);
        if (kind == Kind.Value)
            Send("onupdate", value);
        else
            Send("onupdate", args["onupdateparams"]);
        if (t < 1f || stopped)
            return;

        // iTween sends oncomplete at the end of every cycle of a looping tween; this stub sends it
        // only when a tween with no loop type ends.
        if (loopType == LoopType.none)
        {
            stopped = true;
            Send("oncomplete", args["oncompleteparams"]);
            Destroy(this);
            return;
        }
        elapsed = time > 0f ? elapsed - time : 0f;
        if (loopType == LoopType.pingPong)
            (from, to) = (to, from);
    }

    // Reads the transform's start and end once the delay is over.
    private void Begin()
    {
        switch (kind)
        {
            case Kind.Move:
                Vector3 position = isLocal ? transform.localPosition : transform.position;
                from = position;
                to = TargetVector(position, "position");
                break;
            case Kind.Scale:
                if (!fixedEnds)
                {
                    from = transform.localScale;
                    to = TargetVector(transform.localScale, "scale");
                }
                break;
            case Kind.Rotate:
                Vector3 euler = Euler;
                Vector3 target = TargetVector(euler, "rotation");
                from = euler;
                to = new Vector3(euler.x + DeltaAngle(euler.x, target.x), euler.y + DeltaAngle(euler.y, target.y), euler.z + DeltaAngle(euler.z, target.z));
                break;
            case Kind.Shake:
                from = Euler;
                to = TargetVector(Vector3.zero, "amount");
                break;
        }
        Send("onstart", args["onstartparams"]);
    }

    private void Apply(object value, float t)
    {
        switch (kind)
        {
            case Kind.Move:
                if (isLocal) transform.localPosition = (Vector3)value;
                else transform.position = (Vector3)value;
                break;
            case Kind.Scale:
                transform.localScale = (Vector3)value;
                break;
            case Kind.Rotate:
                Euler = (Vector3)value;
                break;
            case Kind.Shake:
                // Random offsets up to the amount on each axis, fading out; at the end the start rotation is back.
                Vector3 start = (Vector3)from, amount = (Vector3)to;
                float fade = 1f - t;
                Euler = new Vector3(start.x + Shake(amount.x) * fade, start.y + Shake(amount.y) * fade, start.z + Shake(amount.z) * fade);
                break;
        }
    }

    private Vector3 Euler
    {
        get => (isLocal ? transform.localRotation : transform.rotation).eulerAngles;
        set
        {
            if (isLocal) transform.localRotation = Quaternion.Euler(value.x, value.y, value.z);
            else transform.rotation = Quaternion.Euler(value.x, value.y, value.z);
        }
    }

    // The end point: a Vector3 or Transform under the key, then any single x, y, z axes on top.
    private Vector3 TargetVector(Vector3 current, string key)
    {
        Vector3 result = current;
        if (args[key] is Vector3 vector)
            result = vector;
        else if (args[key] is Transform other)
            result = key == "position" ? (isLocal ? other.localPosition : other.position)
                : key == "scale" ? other.localScale
                : (isLocal ? other.localRotation : other.rotation).eulerAngles;
        if (args.ContainsKey("x")) result.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) result.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) result.z = Convert.ToSingle(args["z"]);
        return result;
    }

    private void Send(string callback, object parameter)
    {
        if (!(args[callback] is string method))
            return;
        GameObject receiver = args[callback + "target"] as GameObject;
        if (receiver == null)
            receiver = gameObject;
        if (parameter == null)
            receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        else
            receiver.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
    }

    private static object Interpolate(object a, object b, float e)
    {
        switch (a)
        {
            case float f: return f + ((float)b - f) * e;
            case Vector2 v2: return v2 + ((Vector2)b - v2) * e;
            case Vector3 v3: return v3 + ((Vector3)b - v3) * e;
            case Color c:
                var d = (Color)b;
                return new Color(c.r + (d.r - c.r) * e, c.g + (d.g - c.g) * e, c.b + (d.b - c.b) * e, c.a + (d.a - c.a) * e);
            case Rect r:
                var s = (Rect)b;
                return new Rect(r.x + (s.x - r.x) * e, r.y + (s.y - r.y) * e, r.width + (s.width - r.width) * e, r.height + (s.height - r.height) * e);
            default:
                return b;
        }
    }

    private static float DeltaAngle(float current, float target)
    {
        float delta = Mathf.Repeat(target - current, 360f);
        return delta > 180f ? delta - 360f : delta;
    }

    private static float Shake(float amount) => UnityEngine.Random.Range(-amount, amount);
}
