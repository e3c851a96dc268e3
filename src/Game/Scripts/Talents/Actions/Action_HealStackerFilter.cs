/*
 * Gates the pipeline on accumulated healing. Each "heal" action adds its amount to a running
 * total, and the filter passes once that total reaches amountToTrigger.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using AlmeTro.ActionPipelineActions;
using UnityEngine;
using Hero = AlmeTro.RPG.Hero;

namespace Game.Scripts.Talents.Actions
{
    public class HealStackerFilter : Filter
    {
        public float amountToTrigger;
        public bool healAllies;

        private float cache;
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // The type comparison is exact and case-sensitive, so only the string "heal" counts.
            if (action is not PipelinelessRawDataAction healAction || !healAction.GetActionType().Equals("heal")) return false;
            
            // With healAllies set, heals on targets without an Ally component are neither counted
            // nor passed.
            if (healAllies && healAction.target.GetComponent<Ally>() == null) return false;
            Debug.Log("triggo");
            cache += healAction.GetNumber();
            if (cache >= amountToTrigger)
            {
                // The overflow is discarded. Example: amountToTrigger 100 with heals of 60 then 50
                // reaches 110, passes, and restarts from 0 rather than 10.
                cache = 0;
                return true;
            }

            return false;
        }
    }
}
