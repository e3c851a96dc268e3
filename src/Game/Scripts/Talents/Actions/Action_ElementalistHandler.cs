/*
 * Switches on LoyaltySystem's temporalFlaw flag when the action runs with temporalFlaw enabled.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using GartaRel.Talents;

namespace Game.Scripts.Talents.Actions
{
    public class ElementalistHandler : Action
    {
        public bool temporalFlaw;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (temporalFlaw)
            {
                // Only sets the flag to true; nothing in this action turns it back off.
                LoyaltySystem.Instance.temporalFlaw = true;
            }
        }
    }
}
