/*
 * Copies a heal or shell received through a raw data action onto every relationship of the owning
 * proxy, scaled by the owning talent's level value. "Shell" actions become a new shell on each
 * ally, and "heal" actions become healing dealt through Ambulance.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using AlmeTro.ActionPipelineActions;
using AlmeTro.RPG;
using UnityEngine;

namespace Game.Scripts.Talents.Actions
{
    public class ReplicateHealShellOnAllies : Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (action is not PipelinelessRawDataAction healAction) return;
            var basevalue = healAction.GetNumber();
            // Example: a base number of 200 with a level value of 25 gives 200 × 25 / 100 = 50.
            var tvalue = basevalue * OwnerTalent.LevelValue<float>() / 100;
            // The Select is lazy, so each Health is looked up while the foreach below runs.
            var healths = OwnerProxy.Relationships.Select(ally => ally.GetComponent<Health>());

            foreach (var health in healths)
            {
                Debug.Log(healAction.GetActionType() ?? "");
                // Both comparisons are case-sensitive, and any other action type does nothing for
                // that ally.
                if (healAction.GetActionType().Equals("Shell"))
                {
                    health.AddShell(tvalue, healAction.GetNumber2(), healAction.GetText());
                }
                else if (healAction.GetActionType().Equals("heal"))
                {
                    // Here tvalue is applied as a percentage of each ally's max. Example: tvalue
                    // 50 against Max 300 gives 150 healing.
                    Ambulance.Instance.DealHealing(health.Attribute.Max * (tvalue/100), OwnerTalent.id, OwnerProxy.gameObject, health.gameObject, true);
                }
            }
        }
    }
}
