/*
 * Pushes or pulls the 2D rigidbodies of a layer mask inside a circle, then returns its object to
 * the LeanPool pool. Init stores the settings and starts Behaviour. Behaviour waits the start
 * delay, calls Apply once or on every physics step for the duration, and then starts Despawn.
 */
using System;
using System.Collections;
using Lean.Pool;
using UnityEngine;

namespace PXForce
{
    /// <summary>
    /// Pushes (or pulls) the bodies of the target layers in range, once (Explosion) or while it lasts (Continuous),
    /// with an optional swirl around its centre; then despawns, as AOE does.
    /// </summary>
    public class ForceField : MonoBehaviour
    {
        /// <summary>
        /// Raised as Despawn begins, before the end delay. It is emptied on disable or destroy so
        /// that listeners do not carry over to the next spawn from the pool.
        /// </summary>
        public event Action<ForceField> OnDespawn;

        private FFType _type;
        private bool _pull;
        private LayerMask _layer;
        private float _range;
        private float _startDelay;
        private float _duration;
        private float _endDelay;
        private float _force;
        private float _vortexForce;

        public void Init(FFType type, bool pull, LayerMask layer, float range, float startDelay, float duration, float endDelay, float force, float vortexForce)
        {
            _type = type;
            _pull = pull;
            _layer = layer;
            _range = range;
            _startDelay = startDelay;
            _duration = duration;
            _endDelay = endDelay;
            _force = force;
            _vortexForce = vortexForce;

            StopCoroutine("Behaviour");
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            if (_startDelay > 0)
                yield return new WaitForSeconds(_startDelay);

            if (_type == FFType.Explosion)
            {
                Apply();
            }
            else
            {
                float timePassed = 0;
                // A zero duration still applies the force once: 0 <= 0 passes, and then one
                // fixedDeltaTime step ends the loop.
                while (timePassed <= _duration)
                {
                    yield return new WaitForFixedUpdate();
                    Apply();
                    timePassed += Time.fixedDeltaTime;
                }
            }

            StartCoroutine(Despawn());
        }

        private void Apply()
        {
            Vector2 center = transform.position;
            foreach (var col in Physics2D.OverlapCircleAll(center, _range, _layer))
            {
                var rb = col.attachedRigidbody;
                if (rb == null)
                {
                    continue;
                }

                Vector2 offset = rb.position - center;
                // A body exactly at the centre has no offset to normalise, so it is pushed
                // straight up.
                var direction = offset.sqrMagnitude > 0 ? offset.normalized : Vector2.up;
                if (_pull)
                {
                    direction = -direction;
                }

                // This is perpendicular to the push, rotated 90 degrees counterclockwise:
                // direction (1, 0) gives (0, 1). A pull flips the direction first, so it also
                // reverses the swirl.
                var vortex = new Vector2(-direction.y, direction.x);
                // An explosion adds one instant impulse, while a continuous field adds a
                // physics-step force on each call.
                rb.AddForce(direction * _force + vortex * _vortexForce, _type == FFType.Explosion ? ForceMode2D.Impulse : ForceMode2D.Force);
            }
        }

        public IEnumerator Despawn()
        {
            OnDespawn?.Invoke(this);

            if (_endDelay > 0)
                yield return new WaitForSeconds(_endDelay);

            LeanPool.Despawn(gameObject);
        }

        private void ClearEvents()
        {
            if (OnDespawn != null)
                foreach (Delegate d in OnDespawn.GetInvocationList())
                {
                    OnDespawn -= (Action<ForceField>) d;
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
