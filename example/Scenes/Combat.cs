// Fights as the game's prefabs hold them: the hit effects a weapon's hitbox carries (knockback, slash, impact through
// the scene's FXQueue), the hurt feedbacks of a creature (flash, the hero's freeze) and the hero's CombatCheck.
using AlmeTro.Feedbacks;
using AlmeTro.FX;
using AlmeTro.RPG;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace GartaRel.Example
{
    public static class Combat
    {
        /// <summary>The gameplay scene's FXQueue: it plays the impacts hitboxes queue, one a frame.</summary>
        public static FXQueue Fx() => World.Scene<FXQueue>("FXQueue");

        /// <summary>What a weapon's hitbox (prefab or object) carries: it pushes the hurt creature away from the hitbox,
        /// leaves a slash where it hit and queues an impact there.</summary>
        public static void HitEffects(GameObject hitbox)
        {
            // A hit pushes the hurt creature away from the hitbox's pivot at speed 300.
            hitbox.AddComponent<KnockbackApplierPivot>().speed = 300f;
            hitbox.AddComponent<HitboxSlasher>().slash = PlayerLoop.CreatePrefab("Slash", typeof(SpriteRenderer));
            var impact = PlayerLoop.CreatePrefab("Impact", typeof(ParticleSystem), typeof(PXImpact));
            hitbox.AddComponent<HitboxImpact>().impact = impact.GetComponent<PXImpact>();
        }

        /// <summary>A creature's hurt effects: its sprite takes the flash material a few times when its hurtbox is hit;
        /// its Knockback, if it has one, lasts `knockback` seconds (its follower stops chasing meanwhile).</summary>
        public static Flash HurtEffects(GameObject creature, SpriteRenderer sprite, float knockback = 0.2f)
        {
            var knock = creature.GetComponent<Knockback>();
            // A creature without Knockback is never pushed back, and its follower keeps chasing.
            if (knock != null) knock.timeKnockbacking = knockback;
            // Each creature gets its own sprite material, named after it, so the flash swaps that
            // one material alone.
            sprite.sharedMaterial = new Material((Shader)null) { name = creature.name + "Sprite" };
            var flash = creature.AddComponent<Flash>();
            flash.flashMaterial = new Material((Shader)null) { name = "Flash" };
            World.Set(flash, "spriteRenderer", sprite);
            return flash;
        }

        /// <summary>The hero's hurt feedbacks: its body flashes and a hit taken freezes time for a moment.</summary>
        public static void HeroHurt(GameObject hero, float freeze = 0.08f)
        {
            var body = hero.transform.Find("Body").GetComponent<SpriteRenderer>();
            // The hero's Flash is marked as the player's.
            HurtEffects(hero, body).isPlayer = true;
            var feedbacks = RunScene.Child(hero, "HitFeedbacks").AddComponent<MMFeedbacks>();
            var frozen = feedbacks.gameObject.AddComponent<FreezeFeedback>();
            (frozen.TimeFreezingLength, frozen.FreezeSpeed) = (freeze, 0.01f);
            feedbacks.Feedbacks.Add(frozen);
            // The hurtbox plays these feedbacks on every hit the hero takes.
            hero.GetComponent<Hurtbox>().onTakeHitFeedback = feedbacks;
        }

        /// <summary>The hero prefab's CombatCheck: in combat for `cooldown` s after a hit given or taken; the meteor charge FX.</summary>
        public static CombatCheck Check(GameObject hero, float cooldown = 2f)
        {
            var check = hero.AddComponent<CombatCheck>();
            check.combatCooldownMin = cooldown;
            check.defaultMeteorCharge = PlayerLoop.CreatePrefab("MeteorCharge", typeof(ParticleSystem));
            return check;
        }
    }
}
