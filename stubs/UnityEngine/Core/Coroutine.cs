// Stand-in for Unity's coroutines and yield instructions: run by PlayerLoop (null/WaitForSeconds after Update,
// WaitForFixedUpdate after each fixed step, WaitForEndOfFrame at frame end); nested enumerators run inline.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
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
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;   // reusable, like Unity's
                return false;
            }
        }
        public override void Reset() => until = -1f;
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
        Action<AsyncOperation> onCompleted;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// The priority value is only stored and has no effect on when an operation completes in
        /// this stub, unlike Unity, where it orders queued asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// Complete does not read allowSceneActivation and always sets isDone and progress to 1,
        /// unlike Unity, where a scene load with this set to false stays at progress 0.9 with
        /// isDone false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        // Marks the operation finished and raises completed (used by scene loading and other stand-ins).
        internal void Complete()
        {
            if (isDone) return;
            isDone = true; progress = 1f;
            onCompleted?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Phase { Frame, Fixed, EndOfFrame, Other }
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        object waitingOn;
        Phase phase;
        int waitFrame, waitFixed;
        float resumeAt;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner?.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            running.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in running.ToArray())
                if (c.owner == (object)owner && match(c)) c.Finish();
        }

        // Runs the routine until it yields something that must be waited for.
        void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Finish(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                if (MustWait(top.Current)) return;
            }
        }

        bool MustWait(object y)
        {
            waitingOn = y; phase = Phase.Frame; waitFrame = Time.frameCount; waitFixed = PlayerLoop.fixedStepCount;
            switch (y)
            {
                case WaitForSeconds w: resumeAt = Time.time + w.seconds; return true;
                case WaitForEndOfFrame _: phase = Phase.EndOfFrame; return true;
                case WaitForFixedUpdate _: phase = Phase.Fixed; return true;
                case Coroutine c:
                    if (c.done) return false;
                    phase = Phase.Other; c.waiters.Add(this); return true;
                case CustomYieldInstruction cy: _ = cy.keepWaiting; return true;   // queried each frame after Update: resumes no earlier than the next frame (this first query starts a realtime wait's clock)
                case IEnumerator e: stack.Push(e); return false;
                default: return true;   // null, AsyncOperation and anything else: checked each frame
            }
        }

        bool Ready()
        {
            if (Time.frameCount <= waitFrame) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        void Finish()
        {
            if (done) return;
            done = true;
            running.Remove(this);
            foreach (var w in waiters.ToArray()) if (!w.done) w.Advance();
            waiters.Clear();
        }

        internal static void RunFrame()
        {
            foreach (var c in running.ToArray())
                if (!c.done && c.phase == Phase.Frame && c.Ready()) c.Advance();
        }
        internal static void RunFixed()
        {
            foreach (var c in running.ToArray())
                if (!c.done && c.phase == Phase.Fixed && PlayerLoop.fixedStepCount > c.waitFixed) c.Advance();
        }
        internal static void RunEndOfFrame()
        {
            foreach (var c in running.ToArray())
                if (!c.done && c.phase == Phase.EndOfFrame) c.Advance();
        }
        internal static void Clear() { foreach (var c in running) c.done = true; running.Clear(); }
    }
}
