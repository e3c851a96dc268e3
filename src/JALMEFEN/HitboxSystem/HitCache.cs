/*
 * Records which hitbox hit which hurtbox and when, plus a delegate for hurtbox hits that carries
 * the hit value and the hitbox.
 */
using JALMEFEN.ActionPipelineSystem;
using UnityEngine;
using AlmeTro.RPG;

namespace JALMEFEN.HitboxSystem
{
    public struct HitCache
    {
        public int hurtboxId;
        public int hitboxId;
        public float hitAt;
    }
    
    public delegate void HurtboxEventHandler(Hurtbox hurtbox, float hitValue, Hitbox hitbox);
}
