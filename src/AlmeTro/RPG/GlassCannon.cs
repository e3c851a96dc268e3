/*
 * Lowers the hero's health attribute with a percentage modifier of value, which comes from scale
 * at the owner talent's level when canScale is set.
 */
using System.Collections.Generic;
using TalvoNo;
using JALMEFEN.Stats;

namespace AlmeTro.RPG
{
    public class GlassCannon : Action
    {
        public bool canScale;
        public List<float> scale;
        public float value;

        private Health _health;
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            _health = Hero.Instance.Health;
            if (canScale)
            {
                // talentLevel indexes scale directly, so scale needs an entry for every reachable
                // level.
                value = scale[OwnerTalent.talentLevel];
            }
            // The value is negated and keyed by the base class's _tempId.
            _health.Attribute.AddModifier(new JALMEFEN.Stats.AttributeModifier(-value, _tempId, 0, JALMEFEN.Stats.AttributeType.Percentage));
        }
    }
}
