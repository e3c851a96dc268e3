/*
 * On each OnDamageApplied from the sibling Hitbox, pushes the hurtbox owner's Knockback away from
 * a pivot. The pivot is the hitbox's own position, or the hitbox owner's position when
 * useHitboxOwnerAsReference is set.
 */
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class KnockbackApplierPivot : MonoBehaviour
    {
        public float speed = 300;
        private Hitbox _hitbox;
        public bool useHitboxOwnerAsReference = false;

        private void Awake()
        {
            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnDamageApplied += ApplyKnockback;
        }

        private void ApplyKnockback(Hitbox hitbox, Hurtbox hurtbox, float damage)
        {
            Knockback knockback = hurtbox.Owner.GetComponent<Knockback>();

            if (knockback != null)
            {
                if(useHitboxOwnerAsReference)
                {
                    knockback.ApplyKnockback((hurtbox.transform.position - hitbox.Owner.transform.position).normalized, speed);
                    return;
                }

                // The direction is the normalized offset from hitbox to hurtbox, with z dropped; a
                // hitbox at (0,0) and a hurtbox at (3,4) give (0.6,0.8). Matching positions
                // normalize to zero, so the push has no speed.
                knockback.ApplyKnockback((hurtbox.transform.position - hitbox.transform.position).normalized, speed);
            }
        }

        private void Update()
        {
        }
    }
}
