/*
 * When the incoming action is a DamageAction, strikes the attacker back with this action's hitbox
 * and may stun it. Retaliation damage is a percentage of the incoming damage plus the hero's
 * faith, with faith scaled up in steps. Perseverance raises the stun chance in steps as well.
 * Setup must run before Act, because it registers the hitbox with the owner proxy and gives it a
 * PureDamageCalculator.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class TemplarCoreAction : Action
    {
        
        
        public Hitbox hitbox;
        public float baseRetaliateAmount;
        public float perFaithPointIncrease;
        public float faithDmgIncrement;
        public TOSRpg.ExistingStats faith;
        /// <summary>
        /// Holds the retaliation damage from the most recent hit.
        /// </summary>
        [HideInInspector] public float _retaliationValue;
        
        public GameObject stunOBJ;
        public float baseStunChance;

        
        public TOSRpg.ExistingStats perseverance;
        public int chanceIncrease;
        public float perChanceIncrease;
        public float bonusChance;
        
        
        /// <summary>
        /// The owner proxy is cast to TOSTalentProxy, so this action expects that proxy type.
        /// </summary>
        public override void Setup(Talent OwnerTalent, TalentProxy OwnerProxy)
        {
            base.Setup(OwnerTalent, OwnerProxy);
            (OwnerProxy as AlmeTro.Talents.TOSTalentProxy).RegisterHitbox(hitbox);
            hitbox.InjectDamageCalculator(new PureDamageCalculator());
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter,
            IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            if (action is not DamageAction damageAction) return;
            
            var faithPoints = Hero.Instance.Stats.GetFloatStat(faith.ToString()).Current;
            
            // Below one full faith step there is no retaliation and no stun roll.
            if (faithPoints < perFaithPointIncrease) return;
            
            
            // Example: faith 25, perFaithPointIncrease 10 and faithDmgIncrement 5 give floor(2.5)
            // = 2 steps, so 10, and a multiplier of 1.1.
            var faithDmgRemainder = Mathf.FloorToInt(faithPoints/perFaithPointIncrease)*faithDmgIncrement;
            var faithDamagePercentToValue = 1 + faithDmgRemainder/100;
            
            // Continuing the example with 100 incoming damage and baseRetaliateAmount 20, the
            // result is 20 + 25 × 1.1 = 47.5.
            _retaliationValue = ((damageAction.damage.Current * (baseRetaliateAmount/100)) + (Hero.Instance.Stats.GetFloatStat(faith.ToString()).Current * faithDamagePercentToValue));
            var talentProxy = damageAction.caster.Owner.GetComponent<AlmeTro.Talents.TOSTalentProxy>();
            // Attackers without a TOSTalentProxy are skipped, since that proxy also receives the
            // stun gift below.
            if (talentProxy == null) return;
            
            hitbox.baseDamage = _retaliationValue;
            
            hitbox.HitHurtbox(damageAction.caster.Owner.GetComponent<Hurtbox>());
            var perseverancePoints = Hero.Instance.Stats.GetFloatStat(perseverance.ToString()).Current;
            if (perseverancePoints > perChanceIncrease)
            {
                // Example: perseverance 35, perChanceIncrease 10 and chanceIncrease 2 give 3
                // steps, so 6 bonus chance.
                var perseveranceRemainder = Mathf.FloorToInt(perseverancePoints/perChanceIncrease);
                bonusChance = perseveranceRemainder * chanceIncrease;
            }
            
            if (Dravirel.Helpers.PXDice.GiveMe(baseStunChance + bonusChance, 2))
            {
                var heroProxy = (AlmeTro.Talents.TOSTalentProxy)OwnerProxy;
                // The stun is delivered as a GiftAction carrying stunOBJ, sent from the hero's
                // proxy to the attacker's proxy through the action pipeline.
                ActionPipeline.Instance.DeclareMessage(new AlmeTro.ActionPipelineActions.GiftAction(stunOBJ, talentId, 0, TalentRarity.DontApply, OwnerProxy, talentProxy, heroProxy.giftActionHandler, talentProxy.giftActionHandlerReceiver, true, OwnerTalent.id));
            }
        }
        
    }
}
