// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction,
// AsyncOperation). Coroutines resume after Update (or at the end of the frame for
// WaitForEndOfFrame) as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Start runs a routine to its first yield; Step resumes those whose wait has ended, and a
    /// yielded IEnumerator becomes a child coroutine its parent waits on.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal int yieldedFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Having no case in Ready, this resumes after the next Update, unlike Unity, which resumes it
    /// after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Starts done, so progress is 1 until isDone is set false, unlike Unity, where progress
        /// rises gradually during loading.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co) { if (co != null) Finish(co); }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner && c.routine == routine).ToList()) Finish(co);
        }
        internal static void StopByName(MonoBehaviour owner, string name)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner && c.routine.GetType().Name.Contains("<" + name + ">")).ToList()) Finish(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner).ToList()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        /// Runs the routine until its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            bool more;
            // An exception from the routine ends the coroutine and is rethrown, unlike Unity,
            // which logs it and goes on.
            try { more = co.routine.MoveNext(); }
            catch { Finish(co); throw; }
            if (!more || co.done) { Finish(co); return; }
            object y = co.routine.Current;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = Start(co.owner, nested);
            else if (y is WaitForSeconds w) y = new TimeWait { until = Time.time + w.seconds };
            co.waitFor = y;
            co.yieldedFrame = Engine.frame;
        }

        class TimeWait { public float until; }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitFor)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case TimeWait t: return !endOfFrame && Time.time >= t.until && co.yieldedFrame < Engine.frame;
                case Coroutine c: return c.done;
                case CustomYieldInstruction c: return !endOfFrame && co.yieldedFrame < Engine.frame && !c.keepWaiting;
                case AsyncOperation op: return !endOfFrame && op.isDone && co.yieldedFrame < Engine.frame;
                case WWW www: return !endOfFrame && www.isDone && co.yieldedFrame < Engine.frame;
                default: return !endOfFrame && co.yieldedFrame < Engine.frame;
            }
        }

        internal static void Step(bool endOfFrame)
        {
            // Nested coroutines that finish during this pass let their parents go on in the same pass.
            for (int pass = 0; pass < 16; pass++)
            {
                var ready = running.Where(c => !c.done && Ready(c, endOfFrame)).ToList();
                if (ready.Count == 0) return;
                foreach (var co in ready)
                {
                    if (co.done) continue;
                    if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                    Advance(co);
                }
                if (endOfFrame) return;
            }
        }
    }
}
