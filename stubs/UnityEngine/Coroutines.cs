// Stand-in for Unity's coroutine and Invoke scheduling: Coroutine, the yield instructions, and the timers the player loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity derives this from CustomYieldInstruction, which polls keepWaiting; here it is a plain
    /// YieldInstruction read by Resume.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutines.Wait wait;
        internal float until;
        internal int frame;
        internal object waitOn;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, Realtime, EndOfFrame, FixedUpdate, Routine, Async }

        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static void Reset() => all.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            all.Add(c);
            Resume(c);
            return c;
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Resume(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); more = false; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                c.frame = Time.frameCount;
                c.waitOn = null;
                switch (y)
                {
                    case WaitForSeconds ws: c.wait = Wait.Seconds; c.until = Time.time + ws.seconds; return;
                    case WaitForSecondsRealtime wr: c.wait = Wait.Realtime; c.until = Time.realtimeSinceStartup + wr.waitTime; return;
                    case WaitForEndOfFrame _: c.wait = Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.wait = Wait.FixedUpdate; return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.wait = Wait.Async; c.waitOn = op; return;
                    case Coroutine child:
                        if (child.done) continue;
                        WaitOn(c, child); return;
                    case IEnumerator nested:
                        Coroutine inner = Start(c.owner, nested);
                        if (inner.done) continue;
                        WaitOn(c, inner); return;
                    default: c.wait = Wait.Frame; return;
                }
            }
        }

        static void WaitOn(Coroutine c, Coroutine child)
        {
            c.wait = Wait.Routine;
            c.waitOn = child;
            // Several coroutines may wait on one child here; Unity allows only one and logs an
            // error for the next.
            child.waiters.Add(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
            foreach (Coroutine waiter in c.waiters)
                if (!waiter.done && waiter.waitOn == c) Resume(waiter);
        }

        // Resumes the coroutines of one kind of wait whose condition holds now.
        internal static void Run(Wait kind)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done || c.wait != kind) continue;
                bool ready = kind switch
                {
                    Wait.Frame => c.frame < Time.frameCount,
                    Wait.Seconds => c.frame < Time.frameCount && Time.time >= c.until,
                    Wait.Realtime => c.frame < Time.frameCount && Time.realtimeSinceStartup >= c.until,
                    Wait.Async => ((AsyncOperation)c.waitOn).isDone,
                    _ => true,
                };
                if (ready) Resume(c);
            }
        }

        internal static void RunTimed()
        {
            Run(Wait.Frame);
            Run(Wait.Seconds);
            Run(Wait.Realtime);
            Run(Wait.Async);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (!ReferenceEquals(c.owner, owner) || !match(c)) continue;
                c.done = true;
                all.Remove(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        internal static void Forget(MonoBehaviour owner)
        {
            StopAll(owner);
            Invokes.Cancel(owner, null);
        }

        // An iterator method compiles to a class named "<MethodName>d__N".
        internal static bool IsMethod(Coroutine c, string methodName) =>
            c.routine.GetType().Name.StartsWith("<" + methodName + ">d__", StringComparison.Ordinal);
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour target;
            internal string method;
            internal float due;
        }

        static readonly List<Entry> pending = new List<Entry>();

        internal static void Reset() => pending.Clear();

        internal static void Add(MonoBehaviour target, string method, float time) =>
            pending.Add(new Entry { target = target, method = method, due = Time.time + time });

        internal static void Cancel(MonoBehaviour target, string method) =>
            pending.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            pending.Exists(e => e.target == (object)target && (method == null || e.method == method));

        internal static void Run()
        {
            foreach (Entry e in pending.ToArray())
            {
                if (!pending.Contains(e) || e.due > Time.time) continue;
                pending.Remove(e);
                if (e.target.destroyed) continue;
                if (!Engine.Call(e.target, e.method))
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }
    }
}
