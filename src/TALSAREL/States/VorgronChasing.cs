/*
 * Moves Vorgron along the y axis after the hero. After an intro of scream, music and health bar,
 * it places the boss below the hero and closes in at entry speed until within startDistance. It
 * then keeps walking at the MoveSpeed stat until its health reports death. Walk sets only the
 * vertical velocity and switches to a fixed return speed when the hero stops rising.
 */
using System.Collections;
using JALMEFEN.Audio;
using JALMEFEN.Stats;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;

namespace TALSAREL.States
{
    public class VorgronChasing : AIState
    {
        public override StateType Type => StateType.Chasing;
        
        private FloatStat _moveSpeed;
        private Health _health;
        private float _startDistance;
        private float _entryMoveSpeed; 
        private float _stoppedMoveSpeed;

        private Vector3 Position => AI.transform.position;
        private Vector3 HeroPosition => Hero.Instance.transform.position;
        private Vector3 HeroVelocity => Hero.Instance.Rigidbody2D.velocity;
        /// <summary>
        /// Only the vertical gap counts; any horizontal offset is ignored.
        /// </summary>
        private float Distance => Mathf.Abs(HeroPosition.y - AI.transform.position.y);

        private float _lastDistance;
        private bool _returning = false;
        
        public VorgronChasing(FloatStat moveSpeed, Health health, float startDistance, float entryMoveSpeed, float stoppedMoveSpeed, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _moveSpeed = moveSpeed;
            _health = health;
            _startDistance = startDistance;
            _entryMoveSpeed = entryMoveSpeed;
            _stoppedMoveSpeed = stoppedMoveSpeed;
        }

        protected override void Enter()
        {
            base.Enter();
            Instance.canFlip = false;
            ScarletMusicChanger.Instance.Stop();
        }

        public override IEnumerator Routine()
        {
            Enter();
            yield return new WaitForSeconds(3);
            AudioManager.Play("vorgron-scream", "sfx");
            yield return new WaitForSeconds(1);
            AudioManager.Play("vorax-music", "music", 0, true, 1, 1);
            
            VoraxHealthBar.Instance.Init(_health, JALMEFEN.Language.Intl.Get("vorgron-title", "Vorgron, The Unstoppable", true));
            
            Vector2 newPosition = Position;
            // The boss is placed startDistance plus 5 below the hero. For example, a hero at y 100
            // with startDistance 15 puts the boss at y 80, so the entry loop starts 20 away and
            // runs until the gap is 15 or less.
            newPosition.y = HeroPosition.y - _startDistance - 5;
            AI.transform.position = newPosition;

            while (Distance > _startDistance)
            {
                Walk(_entryMoveSpeed);
                yield return 0;
            }

            // Exit is reached only after death; until then this loop runs every frame.
            while (!_health.isDead)
            {
                Walk(_moveSpeed.Current);
                yield return 0;
            }

            Exit();
        }

        private void Walk(float speed)
        {
            Vector3 newVelocity = AI.rb2d.velocity;

            // _lastDistance is frozen while returning, so the gap is compared with its value at
            // the moment the return began.
            if (!_returning)
            {
                _lastDistance = Distance;
            }
            
            // A hero vertical velocity of zero or less switches the boss to the return speed.
            if (HeroVelocity.y <= 0 )
            {
                _returning = true;
            }
            
            // Speeds are divided by 100. An entry speed of 200 adds 2 units per second on top of
            // the hero's vertical speed, while returning uses a flat 3 units per second from
            // stoppedMoveSpeed 300.
            newVelocity.y = _returning ? _stoppedMoveSpeed / 100 : HeroVelocity.y + (speed / 100);
            AI.rb2d.velocity = newVelocity;
            
            // Once the gap grows past the frozen value the return ends, but the next Walk turns it
            // back on if the hero is still not rising.
            if (Distance > _lastDistance)
            {
                _returning = false;
            }
        }
    }
}
