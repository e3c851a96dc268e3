/*
 * Raises the owner talent's triggerLimit by the level value for each curse level, counting from
 * the base recorded in Setup. Example: base 3, level value 2 and curse level 4 give 11. Act resets
 * to the base before adding, so repeated runs do not pile up. Dispose restores the base, and Setup
 * must run before either.
 */
using System;
using TalvoNo;
using GartaRel;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class TriggerLimitCurseModifierAction : Action
    {
        public int increase;
        int _baseTriggerLimit;
        int _count;

        public override void Setup(Talent OwnerTalent, TalentProxy OwnerProxy)
        {
            base.Setup(OwnerTalent, OwnerProxy);
            _baseTriggerLimit = OwnerTalent.triggerLimit;
        }
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            increase = OwnerTalent.LevelValue<int>();
            OwnerTalent.triggerLimit = _baseTriggerLimit;
            _count = AffixHandler.Instance.currentCurseLevel;
            OwnerTalent.triggerLimit += increase*_count;
        }
        public override void Dispose()
        {
            base.Dispose();
            OwnerTalent.triggerLimit = _baseTriggerLimit;

        }
    }
}
