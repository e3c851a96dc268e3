/*
 * Takes a percentage of GameManager's gold once on entry and then flees from the target. The
 * follower is disabled and the rigidbody is steered directly until maxDuration ends and Exit stops
 * it.
 */
using System.Collections;
using AlmeTro;
using UnityEngine;

namespace TALSAREL.States
{
    public class Stealing : AIState
    {
        public override StateType Type => StateType.Attacking;

        private float _stealSpeedMultiplier;
        private float _maxDuration;
        private float _stealingPercentage;

        public Stealing(float stealSpeedMultiplier, float maxDuration, float stealingPercentage, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _stealSpeedMultiplier = stealSpeedMultiplier;
            _maxDuration = maxDuration;
            _stealingPercentage = stealingPercentage;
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

            // takes a share of the run's gold, then runs away with it
            if (GameManager.Instance != null)
            {
                // Removes stealingPercentage percent of the current gold: 200 gold at 25 takes 50
                // and leaves 150. Without a GameManager nothing is taken, but the creature still
                // flees.
                GameManager.Instance.gold -= GameManager.Instance.gold * _stealingPercentage / 100f;
            }

            var speed = AI.follower.speed * AI.stats.GetFloatStat("MoveSpeed").Current / 100f * _stealSpeedMultiplier;
            float time = 0;
            while (time < _maxDuration)
            {
                // Recomputed each frame as the direction from the target to the creature, so the
                // escape bends away as the target moves.
                Vector2 away = (AI.transform.position - Instance.Target).normalized;
                AI.rb2d.velocity = away * speed;
                AI.follower.Face(away.x > 0 ? GartaRel.FacingDirections.Right : GartaRel.FacingDirections.Left);
                time += Time.deltaTime;
                yield return null;
            }

            Exit();
        }

        /// <summary>
        /// Zeroes velocity so the creature does not keep drifting after it has fled or been
        /// interrupted.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            AI.rb2d.velocity = Vector2.zero;
        }
    }
}
