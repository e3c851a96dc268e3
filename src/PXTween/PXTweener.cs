using System;
using DG.Tweening;
using UnityEngine;

namespace PXTween
{
    /// <summary>
    /// A small tween of a button (its scale or its local position), played on the target given.
    /// </summary>
    [Serializable]
    public class PXTweener
    {
        public TweenType type;
        public Vector3 value = Vector3.one;
        public float duration = .1f;
        public Ease ease = Ease.OutQuad;

        public void Play(Transform target)
        {
            if (target == null)
            {
                return;
            }

            switch (type)
            {
                case TweenType.Scale:
                    // SetUpdate(true) runs the tween on unscaled time, so it still plays while
                    // Time.timeScale is 0.
                    target.DOScale(value, duration).SetEase(ease).SetUpdate(true);
                    break;
                case TweenType.Move:
                    // value is read in the parent's local space and turned into a world point for
                    // DOMove. Without a parent it is used as a world position.
                    target.DOMove(target.parent != null ? target.parent.TransformPoint(value) : value, duration).SetEase(ease).SetUpdate(true);
                    break;
            }
        }
    }
}
