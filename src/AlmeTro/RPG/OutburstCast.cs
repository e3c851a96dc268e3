/*
 * Reacts to a death event in the pipeline by casting the outburst manager's targeted skill at the
 * position of the dead unit's Health object. Any other action type, or a death with no Health
 * reference, does nothing.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.ActionPipelineActions;

namespace AlmeTro.RPG
{
    public class OutburstCast : Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (action is DeathAction)
            {
                DeathAction deathAction = action as DeathAction;
                
                if (deathAction._health != null)
                {
                    OutburstManager.Instance.CastTargetSkill(deathAction._health.transform.position);
                }
            }
        }

        public override void Dispose() { }
    }
}
