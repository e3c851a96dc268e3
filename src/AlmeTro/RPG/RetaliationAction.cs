/*
 * Answers a damage event by removing health from the caster who dealt it and showing the amount as
 * a damage number at the caster's position. It ignores other action types.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using UnityEngine;
using AlmeTro.Responses;

namespace AlmeTro.RPG
{
    public class RetaliationAction : Action
    {
        [SerializeField] public bool canScale;
        [SerializeField] public float retaliationValue;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            DamageAction damage = action as DamageAction;
            if (damage == null) return;
            
            if (canScale)
            {
                OwnerTalent.TalentLevelCheck();
                // With scaling on, a percentage of the incoming damage replaces the fixed amount
                // and is stored back into the field. For example, 40 damage at a level value of 25
                // gives 10.
                retaliationValue = damage.damage.Current * OwnerTalent.LevelValue<float>() / 100;
            }
            
            damage.caster.Owner.GetComponent<Health>().RemoveHealth(retaliationValue);
            ValueMeter.Create(ValueMeter.ValueType.Damage, HitboxElement.None, damage.caster.Owner.transform.position,
                Mathf.RoundToInt(retaliationValue));
        }
    }
}
