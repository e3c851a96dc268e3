/*
 * Passes when any of the hero's weapon talents has a sub type whose name matches the name of a
 * listed faction.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace AlmeTro.Talents
{
    public class LoyaltyCheckFilter : Filter
    {
        public List<HitboxFaction> faction;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            //check if equipped weapon has the current loyalty
            foreach (var talent in AlmeTro.RPG.Hero.Instance.TalentProxy.talents.FindAll(t=>t != null &&
                     t.talentType == TalentType.Weapon))
                {
                    foreach (var fac in faction)
                    {
                        // The two are matched by their ToString text, so a sub type and a faction
                        // must be spelled identically; an empty faction list never passes.
                        if (talent.talentSubType.ToString().Equals(fac.ToString()))
                        {
                            return true; 
                        }
                    }
                }
            
            

            return false;
        }
    }
}
