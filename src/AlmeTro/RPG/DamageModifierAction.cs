/*
 * Adds a modifier of value, tagged with the talent id, to the damage of any damage action passing
 * through; other action types are ignored.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using JALMEFEN.HitboxSystem;

namespace AlmeTro.RPG
{
    public class DamageModifierAction : TalvoNo.Action
    {
        public bool canScale;
        public float value;
        public AttributeType type;
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            DamageAction dmgAction = action as DamageAction;
            if (dmgAction == null)
                return;

            if (canScale)
                value = OwnerTalent.LevelValue<float>();

           // The type field picks the AttributeType the modifier uses.
           dmgAction.damage.AddModifier(new AttributeModifier(value, talentId, 0, type));
        }
    }
}
