/*
 * Kills every champion ally in the owning proxy's relationships and records how many there were in
 * the owning talent's persistantValue.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;

namespace Game.Scripts.Talents.Actions
{
    public class FraudBookAction : Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            // A relationship counts only if it has an Ally component whose type is Champion. Null
            // entries are skipped.
            var listedEnemies = OwnerProxy.Relationships.FindAll(r => r != null && r.gameObject.GetComponent<Ally>() != null && r.gameObject.GetComponent<Ally>().type == AllyType.Champion).ToList();
            var count = listedEnemies.Count;
            // The count is stored before the kills, so it includes champions that have no Health
            // component and therefore survive the loop below.
            OwnerTalent.persistantValue = count;
            
            foreach (var npc in listedEnemies.Where(npc => npc.GetComponent<AlmeTro.RPG.Health>() != null))
            {
                npc.GetComponent<AlmeTro.RPG.Health>().Kill();
            }
        }
    }
}
