/*
 * Advances ScarletLevel by amountToLevelUp levels each time the action runs.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;

namespace Game.Scripts.Talents.Actions
{
    public class LevelUpAction : Action
    {
        public int amountToLevelUp;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // A zero or negative amountToLevelUp skips the loop, so no level is gained.
            for (var i = 0; i < amountToLevelUp; i++)
            {
                ScarletLevel.Instance.GoToTheNextLevel();
            }
        }
    }
}
