// Stand-in for DOTween (DG.Tweening): Tween/Tweener/Sequence, easing, and the manager that advances
// tweens once per frame from the player loop (scaled or unscaled time, delay, loops, yoyo, callbacks).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist in this stub. Any other value cast to Ease reaches the default branch
    /// of EaseFunctions.Evaluate and runs linear, while DOTween computes each of its many eases.
    /// </summary>
    public enum Ease { Unset = 0, Linear = 1, InQuad = 5, OutQuad = 6, InCubic = 8, OutCubic = 9, InExpo = 17, OutExpo = 18, InCirc = 20 }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum LinkBehaviour { KillOnDisable }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

        internal object target;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool independentUpdate, speedBased, autoKill = true;
        internal bool active = true, playing = true, started, complete;
        internal Sequence parent;
        internal GameObject link;     // SetLink: killed once this object is disabled or destroyed
        internal float position;      // time played, delay excluded
        float elapsedDelay;

        internal virtual void Startup() { }
        internal abstract void Apply(float easedProgress); // progress may leave [0,1] (overshoot, incremental loops)

        internal float FullDuration => duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;

        // Root tweens: advance by dt, delay first.
        internal void Advance(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            GoTo(position + dt);
        }

        // Moves to an absolute position (delay excluded), applying the value and firing callbacks in DOTween's order.
        internal void GoTo(float to)
        {
            if (!started) { started = true; Startup(); onStart?.Invoke(); if (!active) return; }
            float full = FullDuration;
            bool done = to >= full;
            to = done ? full : Math.Max(0f, to);
            int prevLoop = LoopAt(position, false);
            int loop = LoopAt(to, done);
            float t = duration <= 0f ? 1f : done ? 1f : (to - loop * duration) / duration;
            position = to;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            float e = Evaluate(t);
            Apply(loopType == LoopType.Incremental ? e + loop : e);
            onUpdate?.Invoke();
            for (int i = prevLoop; i < loop && active; i++) onStepComplete?.Invoke();
            if (!done) { complete = false; return; }
            if (complete || !active) return;
            complete = true;
            onStepComplete?.Invoke();
            onComplete?.Invoke();
            if (parent == null && active) { if (autoKill) this.Kill(); else playing = false; }
        }

        int LoopAt(float pos, bool done)
        {
            if (duration <= 0f) return 0;
            int l = (int)(pos / duration);
            return done && loops > 0 ? Math.Min(l, loops - 1) : l;
        }

        float Evaluate(float t)
        {
            if (easeCurve != null)
            {
                if (easeCurve.length == 0) return t;
                float a = easeCurve[0].time, b = easeCurve[easeCurve.length - 1].time;
                return easeCurve.Evaluate(a + t * (b - a));
            }
            return EaseFunctions.Evaluate(ease, t);
        }

        internal void KillInternal()
        {
            active = false; playing = false;
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> children = new List<(Tween, float)>();

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(Tween t)
        {
            if (t == null || !t.active || t.parent != null || started) return this;
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            float at = duration;
            children.Add((t, at));
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
            return this;
        }

        internal override void Apply(float e)
        {
            float time = e * duration;
            foreach (var (t, at) in children)
            {
                if (!t.active) continue;
                float local = time - at - t.delay;
                if (!t.started && local < 0f) continue;
                if (t.complete && local >= t.FullDuration) continue;
                if (t.started && t.position <= 0f && local <= 0f) continue;
                t.GoTo(local);
            }
        }

        internal void KillChildren()
        {
            foreach (var (t, _) in children) if (t.active) t.KillInternal();
        }
    }

    static class EaseFunctions
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                default: return t;
            }
        }
    }

    // Keeps the live root tweens and advances them once per frame.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        public static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                PlayerLoop.AddUpdate(Tick);
                PlayerLoop.AddReset(() => tweens.Clear());
            }
            tweens.Add(t);
        }

        public static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        static void Tick()
        {
            int n = tweens.Count; // tweens created during this tick start next frame
            for (int i = 0; i < n && i < tweens.Count; i++)
            {
                var t = tweens[i];
                if (!t.active || !t.playing || t.parent != null) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
                if (!ReferenceEquals(t.link, null) && (t.link == null || !t.link.activeInHierarchy)) { t.Kill(); continue; }
                float dt = (t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                try { t.Advance(dt); }
                catch (Exception e)
                {
                    // DOTween's safe mode: a failing tween (usually a destroyed target) is killed, not rethrown.
                    Debug.LogWarning("DOTween: tween killed after an error in its setter or callbacks: " + e.Message);
                    t.Kill();
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        public static Core.TweenerCore<float, float, Plugins.Options.FloatOptions> To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
            => Plugs.Make<float, Plugins.Options.FloatOptions>(getter, setter, endValue, duration, null);

        public static Core.TweenerCore<Color, Color, Plugins.Options.ColorOptions> To(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, Color endValue, float duration)
            => Plugs.Make<Color, Plugins.Options.ColorOptions>(getter, setter, endValue, duration, null);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.easeCurve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.easeCurve = animCurve; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (!t.started && !(t is Sequence)) t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        /// <summary>
        /// The behaviour argument is ignored here: TweenManager.Tick kills the tween on any frame
        /// where the linked object is destroyed or inactive in the hierarchy. DOTween follows the
        /// given LinkBehaviour, which can pause instead of kill, or kill only on destroy.
        /// </summary>
        public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour) where T : Tween { t.link = gameObject; return t; }
        public static Sequence Append(this Sequence s, Tween t) => s.Add(t);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.complete && t.loops >= 0) { t.playing = true; t.GoTo(t.FullDuration); if (!t.active) return; }
            if (t is Sequence s) s.KillChildren();
            t.KillInternal();
        }
    }
}
