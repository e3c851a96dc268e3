/*
 * Heals by a percentage of the damage carried by a damage action, using the owning talent's level
 * value as that percentage. When ally is set, the owning proxy heals itself. Otherwise each
 * relationship of the hero's proxy is healed instead, with the owning proxy as the source.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using UnityEngine;

namespace Game.Scripts.Talents.Actions
{
    public class DivineTies : Action
    {
        private float _healPercentage;
        public bool ally;
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (action is not JALMEFEN.HitboxSystem.DamageAction damageAction) return;
            _healPercentage = OwnerTalent.LevelValue<float>();
            // Example: a level value of 25 on a hit of 80 current damage gives 25 × 80 / 100 = 20
            // healing.
            var value = _healPercentage * damageAction.damage.Current / 100;
            if (ally)
            {
                Ambulance.Instance.DealHealing(value, OwnerTalent.id, OwnerProxy.gameObject, OwnerProxy.gameObject, true);
            }
            else
            {
                foreach (TalentProxy relation in AlmeTro.RPG.Hero.Instance.TalentProxy.Relationships)
                    Ambulance.Instance.DealHealing(value, OwnerTalent.id, OwnerProxy.gameObject, relation.gameObject, true);  
            }
        }
    }
}
