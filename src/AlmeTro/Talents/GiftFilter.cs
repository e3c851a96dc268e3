/*
 * Filters gift actions by whether the gifted talent is maleficent, carries a damage-over-time
 * action, or has an id listed in giftID. Death actions pass when the dead object's talent proxy
 * holds any listed talent.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.ActionPipelineActions;
using AlmeTro.RPG;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class GiftFilter : Filter
    {
        public List<string> giftID;
        public bool checkMaleficent;
        public bool isDoT;
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (action is GiftAction)
            {
                var a = action as GiftAction;

                // Gifts whose gifterID equals the owning talent's id never pass.
                if (a.gifterID.Equals(ownerTalent.id)) return false;
                
                // With both flags set, a gift must be maleficent and carry a DamageOverTimeAction;
                // each flag alone tests only its own condition, and with neither set the gifted
                // talent's id must be in giftID.
                if (checkMaleficent && isDoT)
                {
                    if (a.isMaleficent)
                    {
                        return a.giftTalent.GetComponent<Talent>().actions.Exists(p=>p != null && p is DamageOverTimeAction);
                    }

                    return false;
                }
                else if (checkMaleficent)
                {
                    return a.isMaleficent;
                }
                else if(isDoT)
                {
                    return a.giftTalent.GetComponent<Talent>().actions.Exists(p=>p != null && p is DamageOverTimeAction);
                }
                else
                {
                    return (giftID.Contains(a.giftTalent.GetComponent<Talent>().id));
                }

            }

            if (action is DeathAction)
            {
                var a = action as DeathAction;
                if (a._health)
                {
                    var talentProxy = a._health.GetComponent<TOSTalentProxy>();
                    if (talentProxy != null)
                    {
                        // The first listed id that the proxy has ends the search with true.
                        foreach (var gift in giftID)
                        {
                            if (talentProxy.HasTalent(gift))
                                return true;
                        }
                    }

                }

            }

            return false;

        }
    }
}
