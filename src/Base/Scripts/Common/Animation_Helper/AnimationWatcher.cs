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
                }
                else
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9)
                    {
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
