/*
 * Boosts a damage action by a fixed increase for every full loyaltyAmount of the hero's chosen
 * stat, with the modifier of the configured type keyed by talentId.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace Game.Scripts.Talents.Actions
{
    public class LoyaltyDamageModifier : Action
    {
        public float increase;
        public int loyaltyAmount;
        public TOSRpg.ExistingStats targetStat;
        public AttributeType type;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (action is not DamageAction damageAction) return;
            
            // Below one full loyaltyAmount, no modifier is added.
            if (AlmeTro.RPG.Hero.Instance.Stats.GetFloatStat(targetStat.ToString()).Current < loyaltyAmount)
            {
                return;
            }

            // Only whole multiples count. Example: stat 250, loyaltyAmount 100 and increase 5 give
            // floor(2.5) = 2, so the result is 2 × 5 = 10.
            float result = Mathf.FloorToInt((AlmeTro.RPG.Hero.Instance.Stats.GetFloatStat(targetStat.ToString()).Current / loyaltyAmount)) * increase;
            
            damageAction.damage.AddModifier(new AttributeModifier(result,talentId,0,type));
        }
    }
}
