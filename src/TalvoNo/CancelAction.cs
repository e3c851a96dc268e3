/*
 * An action that, when run, marks the action passing through the pipeline as cancelled.
 */
using JALMEFEN.ActionPipelineSystem;

namespace TalvoNo
{
    public class CancelAction : Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter,
            IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // It only sets the flag and does not stop anything itself, so any effect depends on
            // later pipeline code reading Cancelled.
            action.Cancelled = true;
        }
    }
}
