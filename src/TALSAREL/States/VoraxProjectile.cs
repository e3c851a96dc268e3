/*
 * Casts Vorax's projectile skill. Enter stops following and movement and raises the Cast animator
 * flag. Routine then waits the start delay, launches the skill from the projectile point, waits
 * the cast time, clears Cast, waits the exit delay and exits.
 */
using System.Collections;
using JALMEFEN.Skills;
using UnityEngine;

namespace TALSAREL.States
{
    public class VoraxProjectile : AIState
    {
        public override StateType Type => StateType.Attacking;
        
        private float _startCastDuration;
        private float _castDuration;
        private float _exitCastDuration;
        
        private Skill _skill;
        private Transform _point;

        public VoraxProjectile(float startCastDuration, float castDuration, float exitCastDuration, Skill skill, Transform point, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _startCastDuration = startCastDuration;
            _castDuration = castDuration;
            _exitCastDuration = exitCastDuration;

            _skill = skill;
            _point = point;
        }

        protected override void Enter()
        {
            base.Enter();
            AI.follower.enabled = false;
            Instance.canFlip = false;
            // Zeroing the velocity keeps the boss from drifting during the cast.
            AI.rb2d.velocity = Vector2.zero;
            AI.animator.SetBool(Cast, true);
        }

        public override IEnumerator Routine()
        {
            Enter();

            // With the defaults of 0.25, 2 and 0.5 seconds, the state lasts 2.75 seconds in all.
            yield return new WaitForSeconds(_startCastDuration);
            // The skill launches with a zero direction, 0 and null, and its spawn position is
            // taken from _point at launch time.
            _skill.Launch(Vector2.zero, 0, null, _point.position);
            yield return new WaitForSeconds(_castDuration);
            
            // Cast is cleared before the exit delay so the wind-down happens during it. Exit
            // clears Cast again in case it is called before the routine reaches this line.
            AI.animator.SetBool(Cast, false);
            yield return new WaitForSeconds(_exitCastDuration);            
            
            Exit();
        }

        public override void Exit()
        {
            base.Exit();
            AI.animator.SetBool(Cast, false);
        }
    }
}
