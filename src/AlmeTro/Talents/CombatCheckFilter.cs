/*
 * Checks the combat state kept on the proxy's CombatCheck component: in combat, out of combat, or
 * out of combat for at least minimumOutCombatTime.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace AlmeTro.Talents
{
    public class CombatCheckFilter : Filter
    {
        public CheckType checkType;
        public float minimumOutCombatTime;
        public float minimumCombatTime;

        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            var combatCheck = proxy.GetComponent<CombatCheck>();

            switch (checkType)
            {
                case CheckType.OnCombat:
                    return combatCheck.isOnCombat;
                
                case CheckType.OutOfCombat:
                    return !combatCheck.isOnCombat;
                
                case CheckType.OutCombatTimer:
                    return combatCheck.outOfCombatTime >= minimumOutCombatTime;
            }

            // Any check type without a case here fails the filter.
            return false;
        }
    }
}
