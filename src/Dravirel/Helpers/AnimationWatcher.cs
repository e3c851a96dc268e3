/*
 * Turns polling of an Animator's base layer into edge events. Each Watch call compares the current
 * state with the watched name. It raises enter once on arrival, end once when playback passes 90
 * percent, and exit once on leaving. Nothing else drives it, so Watch must be called repeatedly,
 * for example every frame.
 */
using UnityEngine;

namespace Dravirel.Helpers
{
    public class AnimationWatcher
    {
        public delegate void AnimationWatcherHandler();

        Animator _animator;
        string _animationName;

        public event AnimationWatcherHandler OnEnterAnimation;
        public event AnimationWatcherHandler OnExitAnimation;
        public event AnimationWatcherHandler OnEndAnimation;

        public bool isOnAnimation = false;
        /// <summary>
        /// Set when end fires and cleared only on a fresh entry, so end fires at most once per
        /// visit to the state.
        /// </summary>
        bool _endRaised = false;

        public AnimationWatcher(Animator animator, string animationName, AnimationWatcherHandler enterAction, AnimationWatcherHandler exitAction)
        {
            _animator = animator;
            _animationName = animationName;
            OnEnterAnimation += enterAction;
            OnExitAnimation += exitAction;
        }

        public void Watch()
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_animationName))
            {
                if (!isOnAnimation)
                {
                    OnEnterAnimation?.Invoke();
                    isOnAnimation = true;
                    _endRaised = false;
                }
                else
                {
                    // normalizedTime counts whole loops, so 0.9 is 90 percent through the first
                    // pass; a looping state stays past it and relies on _endRaised not to repeat.
                    if (!_endRaised && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9)
                    {
                        _endRaised = true;
                        OnEndAnimation?.Invoke();
                    }
                }
            }
            else
            {
                if (isOnAnimation)
                {
                    OnExitAnimation?.Invoke();
                    isOnAnimation = false;
                }
            }
        }
    }
}
