// Stand-in for DOTween (DG.Tweening.Core / Plugins): the generic getter/setter tweener and the per-type interpolation
// ("plugins") for float, Vector2, Vector3, Color and string.
using System;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue;
        public TPlugOptions plugOptions;

        internal Func<T2> read;                   // getter, read when the tween starts (after its delay)
        internal Action<T2> write;                // setter
        internal Func<T2, T2, float, T2> lerp;    // unclamped interpolation
        internal Func<T2, T2, float> distance;    // for speed-based tweens
        internal Func<T2, T2> endFromStart;       // axis tweens (DOMoveX...) complete the end value from the start value

        internal TweenerCore() { }

        internal override void Startup()
        {
            startValue = read();
            if (endFromStart != null) endValue = endFromStart(startValue);
            if (speedBased) duration = duration > 0f ? distance(startValue, endValue) / duration : 0f;
        }

        internal override void Apply(float e) => write(lerp(startValue, endValue, e));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct StringOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // Only imported by the game's scripts; kept so the namespace exists.
    public class Path { }
}

namespace DG.Tweening
{
    static class Plugs
    {
        public static TweenerCore<T, T, O> Make<T, O>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target) where O : struct
        {
            var t = new TweenerCore<T, T, O> { endValue = endValue, duration = Math.Max(0f, duration), target = target };
            t.read = () => getter();
            t.write = v => setter(v);
            switch (t)
            {
                case TweenerCore<float, float, O> f: f.lerp = (a, b, k) => a + (b - a) * k; f.distance = (a, b) => Math.Abs(b - a); break;
                case TweenerCore<Vector2, Vector2, O> v2: v2.lerp = (a, b, k) => a + (b - a) * k; v2.distance = (a, b) => (b - a).magnitude; break;
                case TweenerCore<Vector3, Vector3, O> v3: v3.lerp = (a, b, k) => a + (b - a) * k; v3.distance = (a, b) => (b - a).magnitude; break;
                case TweenerCore<Color, Color, O> c:
                    c.lerp = (a, b, k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
                    c.distance = (a, b) => Math.Max(Math.Max(Math.Abs(b.r - a.r), Math.Abs(b.g - a.g)), Math.Max(Math.Abs(b.b - a.b), Math.Abs(b.a - a.a)));
                    break;
                case TweenerCore<string, string, O> s:
                    // Writes the end text over the start text, character by character.
                    s.lerp = (a, b, k) =>
                    {
                        a ??= ""; b ??= "";
                        int n = (int)Math.Round(Math.Clamp(k, 0f, 1f) * b.Length);
                        return b.Substring(0, n) + (n < a.Length ? a.Substring(n) : "");
                    };
                    s.distance = (a, b) => (b ?? "").Length;
                    break;
                default: throw new NotSupportedException("DOTween stand-in: no plugin for " + typeof(T));
            }
            TweenManager.Add(t);
            return t;
        }
    }
}
