// Stand-in for More Effective Coroutines (MEC): float-yielding coroutines run from the player loop with scaled time.
// A yielded value is the Timing.LocalTime to resume at; values at or below LocalTime resume next frame;
// float.NaN means "wait on what the Wait* call just registered" (another coroutine or a condition).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int _id;
        internal CoroutineHandle(int id) { _id = id; }
        internal int Id => _id;

        public bool IsValid => _id != 0;
        public bool IsRunning => Timing.IsRunning(this);

        public bool Equals(CoroutineHandle other) => _id == other._id;
        public override bool Equals(object obj) => obj is CoroutineHandle h && Equals(h);
        public override int GetHashCode() => _id;
        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a._id == b._id;
        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a._id != b._id;
    }

    public class Timing
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public float ResumeAt = float.NegativeInfinity;
            public int WaitOn;              // id of a coroutine to wait for
            public Func<bool> Condition;    // resume when it returns true
        }

        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly Dictionary<int, Routine> ById = new Dictionary<int, Routine>();
        private static Routine _current;
        private static int _nextId;
        private static bool _hooked;

        /// <summary>Seconds (scaled) the coroutine loop has advanced since it started.</summary>
        public static float LocalTime { get; private set; }
        /// <summary>Scaled delta time of the current frame.</summary>
        public static float DeltaTime { get; private set; }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null) return default;
            Hook();
            var r = new Routine { Id = ++_nextId, Body = coroutine };
            Routines.Add(r);
            ById[r.Id] = r;
            Advance(r); // MEC runs the first step immediately
            return new CoroutineHandle(r.Id);
        }

        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return LocalTime + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (!IsRunning(otherCoroutine) || _current == null) return 0f;
            _current.WaitOn = otherCoroutine.Id;
            return float.NaN;
        }

        public static float WaitUntilDone(IEnumerator<float> newCoroutine) => WaitUntilDone(RunCoroutine(newCoroutine));

        public static float WaitUntilTrue(Func<bool> evaluatorFunc)
        {
            if (evaluatorFunc == null || _current == null || evaluatorFunc()) return 0f;
            _current.Condition = evaluatorFunc;
            return float.NaN;
        }

        public static bool IsRunning(CoroutineHandle handle) => handle.IsValid && ById.ContainsKey(handle.Id);

        public static int KillCoroutines(CoroutineHandle handle)
        {
            if (!ById.TryGetValue(handle.Id, out var r)) return 0;
            Finish(r);
            return 1;
        }

        public static int KillCoroutines()
        {
            int n = Routines.Count;
            Routines.Clear();
            ById.Clear();
            return n;
        }

        private static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            // Each step after the first runs from this single update hook; real MEC also runs
            // coroutines in FixedUpdate, LateUpdate and other segments, which this stub cannot
            // select.
            PlayerLoop.AddUpdate(Tick);
            PlayerLoop.AddReset(() => { KillCoroutines(); LocalTime = 0f; DeltaTime = 0f; });
        }

        private static void Tick()
        {
            DeltaTime = Time.deltaTime;
            LocalTime += DeltaTime;
            var snapshot = Routines.ToArray(); // coroutines started this frame already ran their first step
            foreach (var r in snapshot)
            {
                if (!ById.ContainsKey(r.Id)) continue; // killed or finished meanwhile
                if (r.WaitOn != 0)
                {
                    if (ById.ContainsKey(r.WaitOn)) continue;
                    r.WaitOn = 0;
                }
                if (r.Condition != null)
                {
                    bool ok;
                    try { ok = r.Condition(); }
                    catch (Exception e) { Debug.LogException(e); Finish(r); continue; }
                    if (!ok) continue;
                    r.Condition = null;
                }
                if (r.ResumeAt > LocalTime) continue;
                Advance(r);
            }
        }

        private static void Advance(Routine r)
        {
            var previous = _current;
            _current = r;
            try
            {
                if (!r.Body.MoveNext()) { Finish(r); return; }
                float v = r.Body.Current;
                r.ResumeAt = float.IsNaN(v) ? float.NegativeInfinity : v;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(r);
            }
            finally { _current = previous; }
        }

        private static void Finish(Routine r)
        {
            Routines.Remove(r);
            ById.Remove(r.Id);
        }
    }
}
