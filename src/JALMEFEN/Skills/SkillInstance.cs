/*
 * Base for the behaviours that turn a Skill cast into spawned objects. Subclasses read placement
 * through Position, Parent and TargetLayer, spawn projectiles through Launch and configure
 * hitboxes through SetHitbox. Hits run the optional gift action and OnHit subskills. When a
 * projectile, AOE or force field ends, OnEnd fires OnEnd subskills and spawns the end feedback at
 * its position.
 */
using Lean.Pool;
using MoreMountains.Feedbacks;
using JALMEFEN.HitboxSystem;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;

namespace JALMEFEN.Skills
{
    public abstract class SkillInstance : MonoBehaviour
    {
        protected Skill Skill;

        /// <summary>
        /// The Skill's current position plus its offset, re-evaluated on each read.
        /// </summary>
        protected Vector2 Position => Skill.Position + Skill.offset;
        /// <summary>
        /// A null parent leaves spawns unparented; with follow set they move with point.
        /// </summary>
        protected Transform Parent => Skill.follow ? Skill.point : null;
        protected LayerMask TargetLayer => LayerMask.GetMask(Skill.type == HitType.Enemy ? "Enemy" : "Ally");
        public abstract void Cast(Skill refreshSkill = null);

        public virtual void Init(Skill skill)
        {
            Skill = skill;
        }

        protected virtual void OnHit(Hurtbox target, Hitbox sender)
        {
            // Activating talent on hit
            if (Skill.giftOnHit != null)
            {
                // Both hit owners need a TOSTalentProxy and giftOnHit needs a Talent component;
                // the gift goes from the sender's handler to the target's receiver.
                var senderProxy = sender.Owner.GetComponent<TOSTalentProxy>();
                var targetProxy = target.Owner.GetComponent<TOSTalentProxy>();
                JALMEFEN.ActionPipelineSystem.ActionPipeline.Instance.DeclareMessage(
                    new AlmeTro.ActionPipelineActions.GiftAction(
                        Skill.giftOnHit,
                        Skill.giftOnHit.GetComponent<TalvoNo.Talent>().id,
                        0,
                        TalvoNo.TalentRarity.Common,
                        senderProxy,
                        targetProxy,
                        senderProxy.giftActionHandler,
                        targetProxy.giftActionHandlerReceiver,
                        Skill.giftIsMaleficent,
                        Skill.id
                    )
                );
            }
            // OnHit subskills launch at the struck object's transform.
            Skill.CallAll(SubType.OnHit, target.transform);
        }

        /// <summary>
        /// Method called to launch a projectile.
        /// </summary>
        /// <param name="position">Position of the projectile. Basically, the player position!</param>
        /// <param name="velocity">The direction of the projectile and the speed of it</param>
        /// <param name="duration">Duration of the projectile</param>
        /// <param name="maxCollisions">Maximum number of collisions (if at 0 will despawn when touching a hurtbox)</param>
        protected virtual Projectile Launch(Vector2 position, Vector2 velocity, float duration, int maxCollisions, float startDelay, bool boomerang, float backSpeed, float backDuration, Skill skillRefresher = null)
        {
            // The replacement persists in the Skill field, so later hits, ends and spawns also use
            // the refreshed skill.
            if (skillRefresher != null) Skill = skillRefresher;

            var spawn = LeanPool.Spawn(Skill.prefab, position, Quaternion.identity, Parent);
            var projectile = spawn.GetComponent<Projectile>();

            // Skill.point, hitGround and pointTo come from the current Skill, so a refresher
            // changes them too.
            projectile.Init(Skill.point, duration, velocity, maxCollisions, startDelay, boomerang, backSpeed, Skill.hitGround, Skill.pointTo, backDuration);
            projectile.gameObject.layer = LayerMask.NameToLayer(Skill.type.ToString());
            // The rotation follows Skill.Angle as stored by the last InternalLaunch.
            if (Skill.rotate) projectile.transform.localRotation = Quaternion.Euler(0, 0, Skill.Angle);

            SetHitbox(projectile.gameObject);

            // ClearEvents runs before the two subscriptions below, so it cannot remove them.
            if (skillRefresher != null) projectile.ClearEvents();

            projectile.OnHit += OnHit;
            projectile.OnDespawn += OnEndProj;

            return projectile;
        }

        protected void SetHitbox(GameObject p)
        {
            var hitbox = p.GetComponent<Hitbox>();
            hitbox.baseDamage = Skill.damage;
            hitbox.element = Skill.element;
            hitbox.alias = Skill.id;
            hitbox.Owner = Skill.owner;
            // The owner must carry a TOSTalentProxy, which is told about every hitbox this skill
            // configures.
            var proxy = hitbox.Owner.GetComponent<TOSTalentProxy>();
            proxy.RegisterHitbox(hitbox);

            if (Skill.hitFeedback.impact != null)
            {
                var impact = p.GetComponent<HitboxImpact>();
                // Components are reused when a pooled object already has them from an earlier
                // spawn.
                if (impact == null) impact = p.AddComponent<HitboxImpact>();
                impact.impact = Skill.hitFeedback.impact;
            }

            if (Skill.knockbackForce > 0)
            {
                var knockback = p.GetComponent<KnockbackApplierPivot>();
                if (knockback == null) knockback = p.AddComponent<KnockbackApplierPivot>();
                knockback.speed = Skill.knockbackForce;
                knockback.useHitboxOwnerAsReference = false;
            }
        }

        private void OnEndProj(Projectile p)
        {
            var feedbackInstance = OnEnd(p.gameObject);
            if (feedbackInstance == null) return;
            var rb = feedbackInstance.GetComponent<Rigidbody2D>();
            // The end feedback inherits the projectile's last velocity when it has a Rigidbody2D.
            if (rb != null) rb.velocity = p.rb2d.velocity;
        }

        protected void OnEndAOE(AOE aoe)
        {
            OnEnd(aoe.gameObject);
        }

        protected void OnEndForceField(PXForce.ForceField ff)
        {
            OnEnd(ff.gameObject);
        }

        /// <summary>
        /// Returns null when the end feedback is disabled, which OnEndProj checks; the feedback is
        /// unparented and despawned after 3 seconds.
        /// </summary>
        private MMFeedbacks OnEnd(GameObject g)
        {
            Skill.CallAll(SubType.OnEnd, g.transform);
            if (!Skill.endFeedback.enable) return null;
            var feedbackInstance = LeanPool.Spawn(
                Skill.endFeedback.feedback, g.transform.position, Quaternion.identity);
            feedbackInstance.Initialization();
            feedbackInstance.PlayFeedbacks();
            LeanPool.Despawn(feedbackInstance.gameObject, 3);

            return feedbackInstance;
        }
    }
}
