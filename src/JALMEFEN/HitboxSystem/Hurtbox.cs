/*
 * The receiving side of a hit. Awake gives it a unique id and a default SimpleDamageActionHandler
 * named after the GameObject; Hitbox reads the id, keys, intangible flag, damageHandler and Owner.
 * Every TakeHit overload first runs TakeHit(float), which raises OnTakeDamage, plays feedback and
 * may start temporary immunity, and then raises its own richer events. Being intangible blocks
 * every overload. Immunity ends through a named Invoke of SetVulnerable, which SetImmune and
 * SetVulnerable both cancel.
 */
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using System.Collections.Generic;
using UnityEngine;

namespace JALMEFEN.HitboxSystem
{
    public class Hurtbox : MonoBehaviour
    {
        /// <summary>
        /// Used by Hitbox as the receiver handler of each DamageAction; it can be replaced through
        /// InjectActionHandle.
        /// </summary>
        public IActionPipelineHandler damageHandler { get; private set; } = null;
        public GameObject Owner;
        public string alias;
        /// <summary>
        /// Overwritten in Awake; Hitbox hit caches use it as their key.
        /// </summary>
        public int id;
        /// <summary>
        /// Seconds of immunity after a hit, used only when intangibleAfterTakeDamage is true.
        /// </summary>
        public float intangibleTimeAfterTakeDamage = 0.7f;

        /// <summary>
        /// As if he's completely immune to hits
        /// </summary>
        public bool intangible = false;

        /// <summary>
        /// Just for checking rules
        /// </summary>
        public bool alreadyTakeDamage;

        public bool intangibleAfterTakeDamage = false;
        public MMFeedbacks onTakeHitFeedback;
        public MMFeedbacks onHitboxDetectionFeedback;
        public event HurtboxSimpleEventHandler OnTakeDamage;
        public event HurtboxEventHandler OnTakeDamageWithHitbox;
        public event HurtboxActionEventHandler OnTakeDamageWithAction;
        public event HurtboxSpecificEventHandler OnTakeDamageWithActionAndHitbox;
        public event HurtboxEventHandler OnHitboxDetection;
        /// <summary>
        /// Describes the enemy where this script is placed. Used as an identifier for hitbox and damage formula, as an example. 
        /// </summary>
        public List<string> keys = new List<string>();

        void Awake()
        {
            id = AutoIncrement.GetUniqueRuntimeNumber();
            // The id is assigned first so the handler's SK holds the new id.
            damageHandler = new SimpleDamageActionHandler(gameObject.name, $"{id}");
            //set the default owner if the field was empty
            if (Owner == null)
            {
                Owner = gameObject;
            }

        }

        public void InjectActionHandle(IActionPipelineHandler handler)
        {
            damageHandler = handler;
        }

        /// <summary>
        /// The intangible check comes before the base call, so immunity started by that call does
        /// not suppress the three events raised after it.
        /// </summary>
        public virtual void TakeHit(float hitValue, IAction action, Hitbox hitbox)
        {
            if (intangible) return;
            TakeHit(hitValue);
            OnTakeDamageWithActionAndHitbox?.Invoke(this, hitValue, action, hitbox);
            OnTakeDamageWithHitbox?.Invoke(this, hitValue, hitbox);
            OnTakeDamageWithAction?.Invoke(this, hitValue, action);
        }

        public virtual void TakeHit(float hitValue, IAction action)
        {
            if (intangible) return;
            TakeHit(hitValue);
            OnTakeDamageWithAction?.Invoke(this, hitValue, action);
        }

        public virtual void TakeHit(float hitValue, Hitbox hitbox)
        {
            if (intangible) return;
            TakeHit(hitValue);
            OnTakeDamageWithHitbox?.Invoke(this, hitValue, hitbox);
        }

        public virtual void TakeHit(float hitValue)
        {
            if (intangible) return;
            // Set on each accepted hit and never cleared here.
            alreadyTakeDamage = true;
            OnTakeDamage?.Invoke(this, hitValue);
            if (onTakeHitFeedback != null)
            {
                onTakeHitFeedback.PlayFeedbacks();
            }

            if (intangibleAfterTakeDamage)
            {
                SetImmune();
                // Example: a hit at t=5.0 with 0.7 makes the hurtbox vulnerable again at 5.7. Hits
                // before then return early, so they never extend the window. The call relies on
                // the method name as a string.
                Invoke("SetVulnerable", intangibleTimeAfterTakeDamage);
            }
        }

        public void SetImmune()
        {
            // Cancels a pending timer so an earlier hit cannot end this immunity.
            CancelInvoke("SetVulnerable");
            intangible = true;
        }

        public void SetVulnerable()
        {
            CancelInvoke("SetVulnerable");
            intangible = false;
        }

        public virtual void HitboxDetection(Hitbox hitbox)
        {
            // Passes 0 as the value because detection carries no damage; it fires before Hitbox
            // checks intangibility.
            OnHitboxDetection?.Invoke(this, 0f, hitbox);
            if (onHitboxDetectionFeedback != null)
            {
                onHitboxDetectionFeedback.PlayFeedbacks();
            }
        }
    }
}
