/*
 * Makes the creature charge in a straight line. It halts, waits, starts the cast animation, fixes
 * its direction toward the target and holds for a wind-up. It then drives the rigidbody at a
 * multiplied move speed for a set time before stopping.
 */
using System.Collections;
using GartaRel;
using UnityEngine;

namespace TALSAREL.States
{
    public class Charging : AIState
    {
        public override StateType Type => StateType.Attacking;

        private float _startDelay;
        private float _endDelay;
        private float _preChargeDuration;
        private float _chargeDuration;
        private float _chargeSpeedMultiplier;
        private bool _useScarletFollowerFlip;

        /// <summary>
        /// Always passes persistent as true, so once the charge is running AIInstance.Run cannot
        /// interrupt it.
        /// </summary>
        public Charging(float startDelay, float endDelay, float preChargeDuration, float chargeDuration, float chargeSpeedMultiplier, AIInstance instance, bool useScarletFollowerFlip = false) : base(instance, true)
        {
            _startDelay = startDelay;
            _endDelay = endDelay;
            _preChargeDuration = preChargeDuration;
            _chargeDuration = chargeDuration;
            _chargeSpeedMultiplier = chargeSpeedMultiplier;
            _useScarletFollowerFlip = useScarletFollowerFlip;
        }

        protected override void Enter()
        {
            base.Enter();
            AI.follower.enabled = false;
            Instance.canFlip = _useScarletFollowerFlip;
            AI.rb2d.velocity = Vector2.zero;
        }

        public override IEnumerator Routine()
        {
            Enter();

            yield return new WaitForSeconds(_startDelay);

            AI.animator.SetBool(Cast, true);
            // The direction is taken once here, so a target that moves during the wind-up or the
            // charge is not followed.
            Vector2 direction = (Instance.Target - AI.transform.position).normalized;
            if (_useScarletFollowerFlip)
            {
                AI.follower.Face(direction.x > 0 ? FacingDirections.Right : FacingDirections.Left);
            }

            yield return new WaitForSeconds(_preChargeDuration);

            // MoveSpeed is a percentage of the follower speed. Speed 3, MoveSpeed 100 and
            // multiplier 2 give 3 * 100 / 100 * 2 = 6 units per second.
            var speed = AI.follower.speed * AI.stats.GetFloatStat("MoveSpeed").Current / 100f * _chargeSpeedMultiplier;
            float time = 0;
            while (time < _chargeDuration)
            {
                // Velocity is set again on every frame of the charge, so any other change to it is
                // overridden until the time runs out.
                AI.rb2d.velocity = direction * speed;
                time += Time.deltaTime;
                yield return null;
            }

            AI.rb2d.velocity = Vector2.zero;
            AI.animator.SetBool(Cast, false);

            yield return new WaitForSeconds(_endDelay);

            Exit();
        }

        public override void Exit()
        {
            base.Exit();
            AI.animator.SetBool(Cast, false);
        }
    }
}
