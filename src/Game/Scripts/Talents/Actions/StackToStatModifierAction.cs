/*
 * Keeps a single modifier on one named float stat of the owner, sized as value times a multiplier.
 * The multiplier is either the mirror's current charges or the number of talents on the owner that
 * share this talent's id, so the bonus grows with stacks. Each Act replaces the earlier modifier
 * under the same id rather than adding another, and both Dispose and Deny remove it.
 */
using System;
using System.Linq;
using JALMEFEN.Stats;
using TalvoNo;
using GartaRel.Masteries;
using AlmeTro.RPG;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class StackToStatModifierAction : Action
    {
        
        public bool canScale;
        public string talendID;
        public float value;
        public AttributeType type;
        public TOSRpg.ExistingStats targetStat;
        FloatStat _stat;
        public bool magicalReflection;
        float multiplier;
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // The stat is looked up by the enum member's name, so ExistingStats names must match
            // the stat keys in Stats.
            _stat = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
            
            if (canScale) value = OwnerTalent.LevelValue<float>();
            if (magicalReflection)
            {
                multiplier = AlchemicalMirror.Instance.charges;
            }
            else
            {
                // Example: value 5 with three copies of the talent gives a modifier of 15.
                multiplier = OwnerProxy.talents.Count(t => t != null && t.id == talentId);
            }
            
            // Removing first keeps exactly one modifier from this action on the stat, however
            // often Act runs.
            _stat.RemoveModifier(_tempId);
            _stat.AddModifier(new AttributeModifier(multiplier * value, _tempId, 0, type));
            
            
        }
        public override void Dispose()
        {
            base.Dispose();
            _stat?.RemoveModifier(_tempId);
        }

        public override void Deny(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Deny(talentId, action, proxy, isEmitter, handler, hook);
            
            // Deny looks the stat up on the proxy it is given rather than on OwnerProxy.
            _stat = proxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
            _stat.RemoveModifier(_tempId);
        }
        
    }
}
