// Stand-in for DOTween's shortcut extension methods (DG.Tweening: ShortcutExtensions and the DOTween modules for
// UI, Sprite, Audio, Physics2D and TextMesh Pro) that the game's scripts call. Each is a getter/setter tween on the target.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Plugs.Make<Vector3, VectorOptions>(() => target.position, v => target.position = Snap(v, snapping), endValue, duration, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, duration, s => new Vector3(endValue, s.y, s.z), v => { var p = target.position; p.x = snapping ? Mathf.Round(v.x) : v.x; target.position = p; });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, duration, s => new Vector3(s.x, endValue, s.z), v => { var p = target.position; p.y = snapping ? Mathf.Round(v.y) : v.y; target.position = p; });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Plugs.Make<Vector3, VectorOptions>(() => target.localScale, v => target.localScale = v, endValue, duration, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // A deterministic decaying oscillation around the start position, ending back on it.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            var t = Plugs.Make<Vector3, VectorOptions>(() => target.localPosition, v => target.localPosition = Snap(v, snapping), Vector3.zero, duration, target);
            t.endFromStart = s => s;
            float cycles = Math.Max(1f, vibrato * duration);
            // The randomness argument is never read here: each axis follows a fixed sine with its
            // own rate and phase, so every call shakes the same way, unlike DOTween, which picks a
            // random direction within that angle for each shake.
            t.lerp = (s, e, k) =>
            {
                if (k >= 1f) return s;
                float phase = k * cycles * 2f * Mathf.PI, decay = fadeOut ? 1f - k : 1f;
                return s + new Vector3(strength.x * Mathf.Sin(phase), strength.y * Mathf.Sin(phase * 1.3f + 1f), strength.z * Mathf.Sin(phase * 0.7f + 2f)) * decay;
            };
            t.ease = Ease.Linear;
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, int nameID, float duration)
            => Plugs.Make<float, FloatOptions>(() => target.GetFloat(nameID), v => target.SetFloat(nameID, v), endValue, duration, target);

        // Kills every live tween whose target is this component (completing them first if asked); returns how many.
        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillTarget(target, complete);

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Transform target, float duration, Func<Vector3, Vector3> end, DOSetter<Vector3> setter)
        {
            var t = Plugs.Make<Vector3, VectorOptions>(() => target.position, setter, Vector3.zero, duration, target);
            t.endFromStart = end;
            return t;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        internal static Color Alpha(Color c, float a) { c.a = a; return c; }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => Plugs.Make<float, FloatOptions>(() => target.alpha, v => target.alpha = v, endValue, duration, target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
            => Plugs.Make<Color, ColorOptions>(() => target.color, v => target.color = v, endValue, duration, target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => Plugs.Make<float, FloatOptions>(() => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var t = Plugs.Make<Vector2, VectorOptions>(() => target.anchoredPosition,
                v => { var p = target.anchoredPosition; p.x = snapping ? Mathf.Round(v.x) : v.x; target.anchoredPosition = p; }, Vector2.zero, duration, target);
            t.endFromStart = s => new Vector2(endValue, s.y);
            return t;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Plugs.Make<Vector2, VectorOptions>(() => target.sizeDelta,
                v => target.sizeDelta = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration, target);
    }

    public static class DOTweenModuleSprite
    {
        // Alpha-only: the colour's rgb stays whatever it is at each step.
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var t = Plugs.Make<Color, ColorOptions>(() => target.color, v => target.color = ShortcutExtensions.Alpha(target.color, v.a), Color.clear, duration, target);
            t.endFromStart = s => ShortcutExtensions.Alpha(s, endValue);
            return t;
        }
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
            => Plugs.Make<float, FloatOptions>(() => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration, target);
    }

    public static class DOTweenModulePhysics2D
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
            => Plugs.Make<Vector2, VectorOptions>(() => target.position,
                v => target.MovePosition(snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v), endValue, duration, target);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration)
            => Plugs.Make<Color, ColorOptions>(() => target.color, v => target.color = v, endValue, duration, target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration)
        {
            var t = Plugs.Make<Color, ColorOptions>(() => target.color, v => target.color = ShortcutExtensions.Alpha(target.color, v.a), Color.clear, duration, target);
            t.endFromStart = s => ShortcutExtensions.Alpha(s, endValue);
            return t;
        }

        public static TweenerCore<string, string, StringOptions> DOText(this TMP_Text target, string endValue, float duration)
            => Plugs.Make<string, StringOptions>(() => target.text, v => target.text = v, endValue, duration, target);
    }
}
