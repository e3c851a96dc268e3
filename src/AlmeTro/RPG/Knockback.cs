/*
 * Pushes this object's Rigidbody2D. ApplyKnockback stores a direction and speed and sets
 * knockbacking, and FixedUpdate overwrites the velocity every physics step while that flag is set.
 * StopKnockback, run after timeKnockbacking seconds or through PauseKnockback, clears the flag,
 * zeroes the velocity and raises OnKnockbackEnd.
 */
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class Knockback : MonoBehaviour
    {
        float speed = 300;

        private Hurtbox _hurtbox;
        private Rigidbody2D _rb2d;
        private float _startKnockbackAt;

        private Vector2 vector;

        public float timeKnockbacking = 0f;
        public bool knockbacking = false;
        public bool blockKnockback = false;

        public event KnockbackEventHandler OnKnockbackStart;
        public event KnockbackEventHandler OnKnockbackEnd;

        private void Start()
        {
            _rb2d = GetComponent<Rigidbody2D>();
        }

        public void ApplyKnockback(Vector2 direction, float speed)
        {
            if(blockKnockback)
            {
                return;
            }

            this.speed = speed;
            vector = direction;
            _rb2d.velocity = Vector2.zero;
            knockbacking = true;
            _startKnockbackAt = Time.time;
            // Cancelling the pending stop first means a new hit restarts the full duration instead
            // of ending at the earlier hit's time.
            CancelInvoke("StopKnockback");
            Invoke("StopKnockback", timeKnockbacking);
            OnKnockbackStart?.Invoke(direction);
        }

        public void PauseKnockback()
        {
            StopKnockback();
        }

        private void StopKnockback()
        {
            knockbacking = false;
            _rb2d.velocity = Vector2.zero;
            OnKnockbackEnd?.Invoke(Vector2.zero);
        }

        private void FixedUpdate()
        {
            if (knockbacking)
            {
                // With speed 300 and a 0.02 s fixed step, the velocity magnitude is 6.
                _rb2d.velocity = vector.normalized * speed * Time.fixedDeltaTime;
            }
        }
    }
}
