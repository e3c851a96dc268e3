/*
 * Steers Vorax straight at the target for a quarter-second slice, with the follower off and the
 * rigidbody driven directly. Exit then stops it.
 */
using System.Collections;
using JALMEFEN.Stats;
using UnityEngine;

namespace TALSAREL.States
{
    public class VoraxChasing : AIState
    {
        public override StateType Type => StateType.Chasing;

        private const float Duration = .25f;

        private FloatStat _moveSpeed;

        /// <summary>
        /// Takes the FloatStat directly, so the speed does not depend on the follower's own speed.
        /// </summary>
        public VoraxChasing(FloatStat moveSpeed, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _moveSpeed = moveSpeed;
        }

        protected override void Enter()
        {
            base.Enter();
            AI.follower.enabled = false;
            Instance.canFlip = true;
        }

        public override IEnumerator Routine()
        {
            Enter();

            float time = 0;
            while (time < Duration)
            {
                Vector2 direction = (Instance.Target - AI.transform.position).normalized;
                // The stat is read as hundredths of a unit per second: Current 300 moves at 3
                // units per second.
                AI.rb2d.velocity = direction * (_moveSpeed.Current / 100f);
                AI.follower.Face(direction.x > 0 ? GartaRel.FacingDirections.Right : GartaRel.FacingDirections.Left);
                time += Time.deltaTime;
                yield return null;
            }

            Exit();
        }

        public override void Exit()
        {
            base.Exit();
            AI.rb2d.velocity = Vector2.zero;
        }
    }
}
