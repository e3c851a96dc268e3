/*
 * Raises the curse level modifier kept by AffixHandler each time the talent acts, tagging the
 * increase with the owning talent's id and the configured attribute type.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using JALMEFEN.Stats;

namespace Game.Scripts.Talents.Actions
{
    public class CurseLevelModifierAction : Action
    {
        public int value;
        public AttributeType type;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // The increase goes through each time Act runs, so it is applied again on every
            // trigger, with nothing reversing it in Dispose.
            AffixHandler.Instance.IncreaseCurseLevelModifier(value,OwnerTalent.id,type);
        }
        
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
