/*
 * Consumes every follower in SummonManager and gives the hero a max-health-style flat-percentage
 * modifier worth value for each follower consumed.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using GartaRel;
using UnityEngine;

namespace Game.Scripts.Talents.Actions
{
    public class FraudSinPage : Action
    {
        public float value;
        /// <summary>
        /// This count is never reset, so it accumulates across calls on this instance, and each new
        /// modifier uses the running total.
        /// </summary>
        private int _count;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (SummonManager.Instance.followers.Count < 1)
            {
                return;
            }
            
            // Iterating over a copy lets RemoveFollower change the followers collection during the
            // loop.
            foreach (var follower in SummonManager.Instance.followers.ToList())
            {
                SummonManager.Instance.RemoveFollower(follower.pk);
                _count++;
            }
            
            // Example: with value 5 and three followers removed, 5 × 3 = 15 is added. The modifier
            // is keyed by the action's own id, not by talentId.
            AlmeTro.RPG.Hero.Instance.Health.Attribute.AddModifier(new AttributeModifier(value * _count, id, 0, AttributeType.FlatPercentage));
        }

    }
}
