/*
 * Rolls a chance check on each validated action, taking the chance from the fixed value, from a
 * per-level scaling list, or from the owning talent's level value.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using Dravirel.Helpers;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class ChanceFilter : Filter
    {
        public bool canScale;

        [Range(0,100)]
        public float value = 0;

        public List<float> scaling;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // The talent level indexes the scaling list directly, so the list needs an entry for
            // every reachable level; the result overwrites value and stays on this instance.
            if (canScale && scaling.Count > 0)
            {
                value = scaling[ownerTalent.talentLevel];
            }

            if (canScale && scaling.Count < 1)
            {
                value = ownerTalent.LevelValue<float>();
            }
            
            return PXDice.GiveMe(value, 2);
        }
    }
}
