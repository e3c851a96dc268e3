/*
 * Drives a pooled physics projectile. Init sets velocity, an optional lifetime, a collision budget
 * and a start delay that keeps the collider off. Trigger contacts count against the budget, and
 * the lifetime timer calls Despawn. Despawn either returns the object to LeanPool or, for
 * boomerangs, tweens the velocity to zero and steers it back to its parent first. Damage events
 * from the Hitbox are passed on through OnHit, and disabling the object raises OnDespawn before
 * dropping all subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Pool;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Math;
using UnityEngine;

namespace JALMEFEN.Skills
{
    [RequireComponent(typeof(Hitbox))]
    public class Projectile : MonoBehaviour
    {
        [HideInInspector] public Rigidbody2D rb2d;
        private int _maxCollisions;
        private int _counter;
        private Collider2D _c2d;
        private bool _hitGround = false;
        private bool _boomerang = false;
        private float _backSpeed = 0;
        private bool _rotate = false;
        private Transform _parent;
        public event Action<Hurtbox, Hitbox> OnHit;
        public event Action<Projectile> OnDespawn;
        private Hitbox _hitbox;
        private float _boomerangDuration;

        public Vector2 despawnPosition;

        private void Awake()
        {
            rb2d = GetComponent<Rigidbody2D>();
            _c2d = GetComponent<Collider2D>();
            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnDamageApplied += HitBehaviour;
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Ground and water contacts are ignored when hitGround is false. Otherwise the counter
            // is pushed past the budget, so the check below despawns whenever maxCollisions is
            // positive.
            if (col.gameObject.layer == LayerMask.NameToLayer("Ground") || col.gameObject.layer == LayerMask.NameToLayer("Water")) //Colisão com o chão
            {
                if (!_hitGround)
                    return;
                _counter = _maxCollisions + 1;
            }

            _counter++;

            // Example: maxCollisions 3 despawns on the third non-ground contact; zero or less
            // never despawns by contact. The pending timed Despawn is cancelled and the object
            // goes straight to the pool, so a boomerang does not fly back after a collision.
            if (_counter >= _maxCollisions && _maxCollisions > 0)
            {
                CancelInvoke("Despawn");
                LeanPool.Despawn(gameObject, 0.1f);
            }
        }

        public void HitBehaviour(Hitbox hitbox, Hurtbox hurtbox, float damage)
        {
            OnHit?.Invoke(hurtbox, hitbox);
        }

        public void Init(Transform parent, float duration = 0f, Vector2 velocity = default, int maxCollisions = 1, float startDelay = 0f, bool boomerang = false, float backSpeed = 0f, bool hitGround = true, bool rotate = true, float boomerangDuration = 1f)
        {
            // A lifetime of zero or less schedules no timed Despawn, leaving removal to collisions
            // or an outside call.
            if (duration > 0f)
                Invoke("Despawn", duration);
            _parent = parent;
            _boomerang = boomerang;
            _backSpeed = backSpeed;
            _hitGround = hitGround;
            _rotate = rotate;
            _boomerangDuration = boomerangDuration;
            rb2d.velocity = velocity;
            SetDelay(startDelay);

            _counter = 0;
            _maxCollisions = maxCollisions;
        }

        public void ClearEvents()
        {
            if (OnHit != null)
                foreach (Delegate d in OnHit.GetInvocationList() )
                {
                    OnHit -= (Action<Hurtbox, Hitbox>) d;
                }

            if (OnDespawn != null)
                foreach (Delegate d in OnDespawn.GetInvocationList())
                {
                    OnDespawn -= (Action<Projectile>) d;
                }
        }

        /// <summary>
        /// Replaces any pending timed Despawn with one due time seconds from now.
        /// </summary>
        public void ExtendDuration(float time)
        {
            CancelInvoke("Despawn");
            Invoke("Despawn", time);
        }
        
        public void Despawn()
        {
            CancelInvoke("Despawn");
            despawnPosition = transform.position;
            if (_boomerang)
            {
                var velocity = rb2d.velocity;
                Vector2 direction = velocity.normalized;
                // Slows the x and then the y component to zero in sequence, each over half its
                // normalized direction component in seconds, and writes the tweened values back
                // into the Rigidbody on every update. The link kills the tween if the object is
                // disabled.
                DOTween.Sequence().Append(DOTween.To(() => velocity.x, x => velocity.x = x, 0, direction.x * 0.5f))
                        .Append(DOTween.To(() => velocity.y, y => velocity.y = y, 0, direction.y * 0.5f))
                    .SetEase(Ease.InCirc)
                    .SetLink(gameObject, LinkBehaviour.KillOnDisable)
                    .OnUpdate(() => { rb2d.velocity = new Vector2(velocity.x, velocity.y); })
                    .OnComplete(() =>
                    {
                        StartCoroutine(Back());
                    });
            }
            else
            {
                LeanPool.Despawn(gameObject);
            }
        }

        private void Test()
        {
            StartCoroutine(Back());
        }

        private IEnumerator Back()
        {
            float speed = 0;
            // Speed ramps from 0 to _backSpeed over _backSpeed seconds; for example, 10 units per
            // second is reached after 10 s.
            DOTween.To(() => speed, x => speed = x, _backSpeed, _backSpeed);
            // Steers straight at the parent each frame until within one unit; if the parent is
            // destroyed the loop ends and the projectile is pooled at once.
            while (_parent != null && Vector2.Distance(transform.position, _parent.transform.position) > 1)
            {
                Vector2 direction = _parent.transform.position - transform.position;
                rb2d.velocity = direction.normalized * speed;
                yield return null;
            }
            
            Lean.Pool.LeanPool.Despawn(gameObject);
        }

        private void FixedUpdate()
        {
            // Turns the object to face its travel direction; a zero velocity keeps the last
            // rotation.
            if (!_rotate) return;
            if (rb2d.velocity.magnitude > 0)
            {
                transform.localRotation = Quaternion.Euler(0, 0, PXMath.VectorToEulerAngle(rb2d.velocity));
            }
        }

        private void SetDelay(float value)
        {
            if (value <= 0)
                return;
            _c2d.enabled = false;
            Invoke("SetActive", value);
        }

        public void SetActive()
        {
            _c2d.enabled = true;
        }

        private void OnDisable()
        {
            // Raised before ClearEvents so the current listeners still receive it.
            OnDespawn?.Invoke(this);
            ClearEvents();
        }

        private void OnDestroy()
        {
            OnDespawn?.Invoke(this);
        }
    }
}
