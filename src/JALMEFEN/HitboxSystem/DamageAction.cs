/*
 * Represents one hit from a Hitbox to a Hurtbox as an action in the action pipeline. It holds the
 * damage as a FloatStat, plus the key, state and handler properties the pipeline uses. Setup fills
 * it in. Act applies the damage to the target and then tells the caster it landed, while
 * HandleCancelation tells the caster the hit was rejected.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using UnityEngine;

namespace JALMEFEN.HitboxSystem
{
    [Serializable]
    public class DamageAction : IAction
    {
        public FloatStat damage;
        public Hitbox caster;
        public Hurtbox target;
        public bool IsCriticalDamage;

        public string PK { get; set; }
               
        public int SK { get; set; }

        public bool Completed { get; set; }

        public bool Cancelled { get; set; }

        public bool Allocated { get; set; }
        public bool InUse { get; set; }

        public float AllocatedAt { get; set; }
        public IActionPipelineHandler Emitter { get; set; }
        public IActionPipelineHandler Receiver { get; set; }

        /// <summary>
        /// Replaces any earlier damage stat with a new FloatStat built from the raw number, so each
        /// Setup starts from the value it is given.
        /// </summary>
        public void Setup(string pk, int sk, IActionPipelineHandler emitter, IActionPipelineHandler receiver, float damage, Hitbox caster, Hurtbox target, bool critical)
        {
            this.Emitter = emitter;
            this.Receiver = receiver;
            this.damage = new FloatStat("damage", damage);
            this.caster = caster;
            this.target = target;
            PK = pk;
            SK = sk;
            IsCriticalDamage = critical;
        }

        public void Act()
        {
            // Both ends must be set; if either is null the action does nothing, so neither the hit
            // nor the caster notification happens.
            if (caster != null && target != null)
            {
                target.TakeHit(damage.Current, this, caster);
                caster.DamageWasApplied(target, damage.Current);
            }
        }

        public void HandleCancelation()
        {
            if (caster != null && target != null)
            {
                caster.DamageWasRejected(target, damage.Current);
            }
        }

        public void HandlePipelineCompletion()
        {

        }
    }
}
