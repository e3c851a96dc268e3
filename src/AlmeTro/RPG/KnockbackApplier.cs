/*
 * When the sibling Hitbox reports damage applied, pushes the damaged hurtbox's owner along the
 * inspector-set direction at speed. Owners without a Knockback component are skipped.
 */
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class KnockbackApplier : MonoBehaviour
    {
        public float speed = 300;
        private Hitbox _hitbox;
        public Vector2 direction;

        private void Awake()
        {
            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnDamageApplied += ApplyKnockback;
        }

        private void ApplyKnockback(Hitbox hitbox, Hurtbox hurtbox, float damage)
        {
            Knockback knockback = hurtbox.Owner.GetComponent<Knockback>();

            if(knockback != null)
            {
                knockback.ApplyKnockback(direction, speed);
            }
        }

        private void Update()
        {
        }
    }
}
