// Stand-in for Unity's coroutine machinery: Coroutine, the yield instructions and the scheduler the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // A yielded IEnumerator is run nested; this one keeps the caller waiting while keepWaiting holds.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;
        public virtual bool isDone { get { return done; } }
        public virtual float progress { get { return isDone ? 1f : progressValue; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine until its next yield that is not a nested IEnumerator.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); ResumeWaiting(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                var w = y as WaitForSeconds;
                if (w != null) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        // As in Unity, a coroutine that waits on one that has run to its end goes on in the same frame.
        static void ResumeWaiting(Coroutine finished)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || c.wait != finished) continue;
                c.wait = null;
                Advance(c);
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            var y = c.wait;
            if (y is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update || Time.frameCount <= c.yieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            var other = y as Coroutine;
            if (other != null) return other.done;
            var op = y as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        internal static void Resume(Phase phase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || !Ready(c, phase)) continue;
                c.wait = null;
                Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in owner.coroutines.ToArray())
                if (match(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            c.owner.coroutines.Remove(c);
        }
    }
}
