/*
 * Empties every shell on a damage action's target by setting each shell's value to 0, but only
 * when at least one shell is not yet Completed.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace Game.Scripts.Talents.Actions
{
    public class RemoveShellAction : Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (action is not DamageAction damageAction) return;

            var targetHealth = damageAction.target.GetComponent<Health>();
            
            // With no Health on the target, or with every shell already Completed, the shells are
            // left untouched.
            if (targetHealth == null || !targetHealth._shells.Exists(s => s.Completed == false))
            {
                return;
            }
            
            // Once the condition holds, completed shells are zeroed as well as active ones.
            foreach (Shell shell in targetHealth._shells.ToList())
            {
                shell.value = 0;
            }
        }
    }
}
