/*
 * Chases for a quarter-second slice and then exits, so the instance can choose its next state.
 * With no point set on the AI, the ScarletFollower does the chasing. With a point set, this state
 * walks the rigidbody there itself and hands control back to the follower on arrival.
 */
using System.Collections;
using UnityEngine;

namespace TALSAREL.States
{
    public class Chasing : AIState
    {
        public override StateType Type => StateType.Chasing;

        private const float Duration = .25f;
        private const float ArriveDistance = 1f;

        public Chasing(AIInstance instance, bool persistent = false) : base(instance, persistent)
        {

        }

        protected override void Enter()
        {
            base.Enter();
            Instance.canFlip = true;

            if (!AI.isTentacle)
            {
                // the follower chases the hero by itself; a point set on the AI is walked here
                AI.follower.enabled = !AI.HasTarget;
            }
        }

        public override IEnumerator Routine()
        {
            Enter();

            float time = 0;
            while (time < Duration)
            {
                if (AI.HasTarget && !AI.isTentacle)
                {
                    Walk();
                }

                time += Time.deltaTime;
                yield return null;
            }

            Exit();
        }

        private void Walk()
        {
            Vector2 direction = Instance.Target - AI.transform.position;
            // Within ArriveDistance (1 unit) the point counts as reached. It is cleared so that
            // Target falls back to the hero, and the follower takes over.
            if (direction.magnitude <= ArriveDistance)
            {
                AI.ClearTarget();
                AI.rb2d.velocity = Vector2.zero;
                AI.follower.enabled = true;
                return;
            }

            // Uses the same speed rule as the other states: follower speed 4 with MoveSpeed 150
            // walks at 6 units per second.
            AI.rb2d.velocity = direction.normalized * (AI.follower.speed * AI.stats.GetFloatStat("MoveSpeed").Current / 100f);
            AI.follower.Face(direction.x > 0 ? GartaRel.FacingDirections.Right : GartaRel.FacingDirections.Left);
        }
    }
}
