/*
 * Holds the creature in its cast pose and opens its hit collider for a timed window. After the
 * start delay comes the attack window, then the cast animation is released and the end delay
 * passes before Exit.
 */
using System.Collections;
using UnityEngine;

namespace TALSAREL.States
{
    public class Attacking : AIState
    {
        public override StateType Type => StateType.Attacking;

        private float _startDelay;
        private float _endDelay;
        private float _attackDuration;

        public Attacking(float startDelay, float endDelay, float attackDuration, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _startDelay = startDelay;
            _endDelay = endDelay;
            _attackDuration = attackDuration;
        }

        protected override void Enter()
        {
            base.Enter();
            StandAndCast();
        }

        public override IEnumerator Routine()
        {
            // The instance only starts Routine, so Enter is called here.
            Enter();

            yield return new WaitForSeconds(_startDelay);

            if (AI.hitCollider != null)
            {
                AI.hitCollider.enabled = true;
            }

            yield return new WaitForSeconds(_attackDuration);

            if (AI.hitCollider != null)
            {
                AI.hitCollider.enabled = false;
            }

            AI.animator.SetBool(Cast, false);

            yield return new WaitForSeconds(_endDelay);

            Exit();
        }

        /// <summary>
        /// AIInstance also calls this when it interrupts the state, so it repeats the cleanup in
        /// case the routine stopped mid-attack with the hit collider enabled.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            AI.animator.SetBool(Cast, false);
            if (AI.hitCollider != null)
            {
                AI.hitCollider.enabled = false;
            }
        }
    }
}
