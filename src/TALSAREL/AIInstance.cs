using AlmeTro.RPG;
using UnityEngine;

namespace TALSAREL
{
    /// <summary>
    /// Runs the states of one AI: one at a time, a persistent one until it ends.
    /// </summary>
    public abstract class AIInstance : MonoBehaviour
    {
        [HideInInspector] public AI ai;
        [HideInInspector] public bool canFlip = true;

        protected AIState DefaultState { get; set; }

        private AIState _current;
        private Coroutine _routine;

        /// <summary>
        /// Where the AI goes: the point set on it, else the hero.
        /// </summary>
        public Vector3 Target
        {
            get
            {
                if (ai != null && ai.HasTarget) return ai.TargetPosition;
                // With no hero, the target is the mob's own position, so it has nowhere to go.
                return Hero.Instance != null ? Hero.Instance.transform.position : transform.position;
            }
        }

        /// <summary>
        /// A new state may start when none is set, the current one has ended, or the current one is
        /// not persistent.
        /// </summary>
        public bool CanRun => _current == null || !_current.Running || !_current.Persistent;

        public virtual void Init(AI ai)
        {
            this.ai = ai;
        }

        public abstract void SetValues();

        protected virtual void Update()
        {
            if (ai == null)
            {
                return;
            }

            if (ai.follower != null)
            {
                // canFlip is pushed to the follower every frame, so a state's change takes effect
                // on the next Update.
                ai.follower.canFlip = canFlip;
            }

            // back from the pool: start over from the default state
            if (_current == null && DefaultState != null)
            {
                // OnDisable clears _current, so this restarts DefaultState once the object is
                // enabled again.
                Run(DefaultState, true);
            }
        }

        /// <summary>
        /// Starts a state unless it is the one running; force interrupts a running state that is not persistent.
        /// </summary>
        /// <returns>If the state started</returns>
        public bool Run(AIState state, bool force = false)
        {
            // Unity cannot start a coroutine on an inactive or disabled behaviour.
            if (state == null || !isActiveAndEnabled)
            {
                return false;
            }

            if (_current != null && _current.Running)
            {
                // The running state keeps going if it is the same state, is persistent, or force
                // is not set.
                if (_current == state || _current.Persistent || !force)
                {
                    return false;
                }

                StopCurrent();
            }

            _current = state;
            _routine = StartCoroutine(state.Routine());
            return true;
        }

        private void StopCurrent()
        {
            if (_routine != null)
            {
                StopCoroutine(_routine);
                _routine = null;
            }

            // Exit is called only while the state runs, so a state that has already finished is
            // not exited twice.
            if (_current != null && _current.Running)
            {
                _current.Exit();
            }
        }

        protected virtual void OnDisable()
        {
            StopCurrent();
            _current = null;
        }
    }
}
