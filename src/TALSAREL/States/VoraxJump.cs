/*
 * Runs Vorax's jump as one timed sequence. Vorax enters the jump animation, goes airborne and
 * launches the bat skill, then glides toward the target while calling the meteor skill every
 * frame. Finally it falls, launches the landing skill and returns to the ground. SetGrounded
 * switches the colliders, minimap spot and shadow between the two phases. Exit repeats the
 * grounded reset so that an interrupted jump cannot leave Vorax without colliders.
 */
using System.Collections;
using JALMEFEN.Skills;
using GartaRel.Minimap;
using UnityEngine;

namespace TALSAREL.States
{
    /// <summary>
    /// Vorax leaps off as bats, follows the hero from above while meteors fall, and lands on its position.
    /// </summary>
    public class VoraxJump : AIState
    {
        public override StateType Type => StateType.Attacking;

        private float _startJumpDuration;
        private float _onAirDuration;
        private float _fallingDuration;
        private float _endFallingDuration;

        private Skill _meteor;
        private Skill _landing;
        private Skill _bat;

        private Collider2D _hitCollider;
        private Collider2D _bodyCollider;
        private SpriteRenderer _shadow;
        private MiniMapSpot _spot;

        private static readonly int Jump = Animator.StringToHash("Jump");
        private static readonly int Fall = Animator.StringToHash("Fall");

        public VoraxJump(float startJumpDuration, float onAirDuration, float fallingDuration, float endFallingDuration, Skill meteor, Skill landing, Skill bat, Collider2D hitCollider, Collider2D bodyCollider, SpriteRenderer shadow, MiniMapSpot spot, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _startJumpDuration = startJumpDuration;
            _onAirDuration = onAirDuration;
            _fallingDuration = fallingDuration;
            _endFallingDuration = endFallingDuration;

            _meteor = meteor;
            _landing = landing;
            _bat = bat;

            _hitCollider = hitCollider;
            _bodyCollider = bodyCollider;
            _shadow = shadow;
            _spot = spot;
        }

        protected override void Enter()
        {
            base.Enter();
            AI.follower.enabled = false;
            Instance.canFlip = false;
            AI.rb2d.velocity = Vector2.zero;
            AI.animator.SetBool(Jump, true);
        }

        public override IEnumerator Routine()
        {
            Enter();

            yield return new WaitForSeconds(_startJumpDuration);

            // on air: no body, no contact damage, off the minimap
            SetGrounded(false);
            // Launched once, from the spot where Vorax leaves the ground.
            _bat.Launch(Vector2.zero, 0, null, AI.transform.position);

            float time = 0;
            while (time < _onAirDuration)
            {
                // Moves the transform, not the rigidbody, toward the target at MoveSpeed / 100
                // units per second without overshooting. MoveSpeed 500 at 0.02 s per frame gives a
                // step of 0.1 units.
                AI.transform.position = Vector3.MoveTowards(AI.transform.position, Instance.Target, AI.stats.GetFloatStat("MoveSpeed").Current / 100f * Time.deltaTime);
                // Launch is called each frame, aimed at the current target position, for the whole
                // time Vorax is in the air.
                _meteor.Launch(Vector2.zero, 0, null, Instance.Target);
                time += Time.deltaTime;
                yield return null;
            }

            AI.animator.SetBool(Fall, true);
            yield return new WaitForSeconds(_fallingDuration);

            // The landing skill goes off where the glide ended, and then the grounded state
            // returns before the recovery wait.
            _landing.Launch(Vector2.zero, 0, null, AI.transform.position);
            SetGrounded(true);
            AI.animator.SetBool(Jump, false);
            AI.animator.SetBool(Fall, false);

            yield return new WaitForSeconds(_endFallingDuration);

            Exit();
        }

        public override void Exit()
        {
            base.Exit();
            SetGrounded(true);
            AI.animator.SetBool(Jump, false);
            AI.animator.SetBool(Fall, false);
        }

        private void SetGrounded(bool grounded)
        {
            if (_hitCollider != null) _hitCollider.enabled = grounded;
            if (_bodyCollider != null) _bodyCollider.enabled = grounded;
            if (_spot != null) _spot.enabled = grounded;
            // The shadow works the other way round and is shown only while airborne. Each part is
            // optional and is skipped when null.
            if (_shadow != null) _shadow.enabled = !grounded;
        }
    }
}
