/*
 * Runs a timed area attack taken from a pool. After Init, a coroutine waits the start delay, then
 * switches the collider on in short pulses so the required Hitbox can register hits. Afterwards it
 * raises OnDespawn, waits the end delay and returns the object to LeanPool. Hitbox hits are passed
 * on through OnHit, and every subscriber is dropped on disable or destroy, so each reuse from the
 * pool starts with no listeners.
 */
using System;
using JALMEFEN.HitboxSystem;
using Lean.Pool;
using System.Collections;
using UnityEngine;

namespace JALMEFEN.Skills
{
    [RequireComponent(typeof(Hitbox))]
    public class AOE : MonoBehaviour
    {
        public event Action<Hurtbox, Hitbox> OnHit;
        public event Action<AOE> OnDespawn;

        private float _startDelay;
        private float _duration;
        private float _tickRate;
        private float _endDelay;

        private Collider2D _collider2D;
        private Hitbox _hitbox;

        private void Awake()
        {
            _collider2D = GetComponent<Collider2D>();
            // The collider stays off until Init's coroutine pulses it, so a freshly spawned area
            // does no damage early.
            _collider2D.enabled = false;

            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnDamageApplied += HitBehaviour;
        }

        public void Init(float startDelay, float duration, float tickRate, float endDelay)
        {
            _startDelay = startDelay;
            _duration = duration;
            _tickRate = tickRate;
            _endDelay = endDelay;
            
            _collider2D.enabled = false;
            StopCoroutine("Behaviour");
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            if(_startDelay > 0)
                yield return new WaitForSeconds(_startDelay);

            float timePassed = 0;
            // Each pulse lasts six physics steps; at a 0.02 s step that is 0.12 s.
            var cooldown = Time.fixedDeltaTime * 6; 
            // Example: duration 1, tick rate 0.5 and a 0.12 s pulse give pulses at about 0, 0.5
            // and 1 s, as timePassed goes 0, 0.5, 1.0, 1.5.
            while (timePassed <= _duration)
            {
                _collider2D.enabled = true;
                yield return new WaitForSeconds(cooldown);
                _collider2D.enabled = false;
                timePassed += cooldown;
                
                // A tick rate of zero or less gives a single pulse.
                if(_tickRate <= 0) break;
                yield return new WaitForSeconds(_tickRate - cooldown);
                timePassed += _tickRate - cooldown;
            }
            
            StartCoroutine(Despawn());
        }
        
        public IEnumerator Despawn()
        {
            // Raised before the end delay, so listeners learn of the despawn while the object is
            // still active.
            OnDespawn?.Invoke(this);

            if (_endDelay > 0)
                yield return new WaitForSeconds(_endDelay);
            
            LeanPool.Despawn(gameObject);
        }


        /// <summary>
        /// Passes on the Hitbox damage event, dropping the damage and swapping the argument order.
        /// </summary>
        private void HitBehaviour(Hitbox hitbox, Hurtbox hurtbox, float damage)
        {
            OnHit?.Invoke(hurtbox, hitbox);
        }

        private void ClearEvents()
        {
            if (OnHit != null)
                foreach (Delegate d in OnHit.GetInvocationList())
                {
                    OnHit -= (Action<Hurtbox, Hitbox>) d;
                }

            if (OnDespawn != null)
                foreach (Delegate d in OnDespawn.GetInvocationList())
                {
                    OnDespawn -= (Action<AOE>) d;
                }
        }

        private void OnDisable()
        {
            ClearEvents();
        }

        private void OnDestroy()
        {
            ClearEvents();
        }
    }
}
