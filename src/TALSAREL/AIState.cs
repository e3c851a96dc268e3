using System.Collections;
using UnityEngine;

namespace TALSAREL
{
    /// <summary>
    /// One behaviour of an AI, run by its AIInstance as a coroutine (Routine calls Enter first and Exit last).
    /// A persistent state is not interrupted while it runs.
    /// </summary>
    public abstract class AIState
    {
        /// <summary>
        /// The hash is computed once and shared by every state.
        /// </summary>
        protected static readonly int Cast = Animator.StringToHash("Cast");

        protected AIInstance Instance { get; }
        protected AI AI => Instance.ai;

        public bool Persistent { get; }
        public bool Running { get; private set; }

        public abstract StateType Type { get; }

        protected AIState(AIInstance instance, bool persistent = false)
        {
            Instance = instance;
            Persistent = persistent;
        }

        /// <summary>
        /// Overrides must call the base Enter and Exit: Run and CanRun read Running to decide what
        /// may interrupt.
        /// </summary>
        protected virtual void Enter()
        {
            Running = true;
        }

        public virtual void Exit()
        {
            Running = false;
        }

        /// <summary>
        /// Stops the creature where it stands, facing where it faced, and plays its cast animation.
        /// </summary>
        protected void StandAndCast()
        {
            // The follower stays enabled on a tentacle.
            if (!AI.isTentacle)
            {
                AI.follower.enabled = false;
            }

            // Nothing here restores the follower, canFlip or the Cast flag. The state has to undo
            // them itself.
            Instance.canFlip = false;
            AI.rb2d.velocity = Vector2.zero;
            AI.animator.SetBool(Cast, true);
        }

        public abstract IEnumerator Routine();
    }
}
