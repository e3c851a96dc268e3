/*
 * For a fusion talent, consumes its two ingredients from the owning proxy: each talent whose id
 * matches fusionItem1 or fusionItem2 is reset to level 0, removed from the proxy's list if it is a
 * relic or weapon, then disposed and its component destroyed. Owners of any other talent type
 * return at once. Ingredients of other types stay in the list while still being disposed and
 * destroyed.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro;
using AlmeTro.ActionPipelineActions;
using UnityEngine;

namespace GartaRel
{
    public class RemoveRecipeAction : TalvoNo.Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            if (OwnerTalent.talentType != TalentType.Fusion)
                return;
            
            // FindAll builds a separate list, so RemoveAll on OwnerProxy.talents inside the loop
            // does not disturb the iteration.
            foreach (var talent in OwnerProxy.talents.FindAll(t => t != null && (t.id == OwnerTalent.fusionItem1.id || t.id == OwnerTalent.fusionItem2.id)))
            {
                talent.talentLevel = 0;
                
                switch (talent.talentType)
                {
                    case TalentType.Relic:
                        OwnerProxy.talents.RemoveAll(t => t != null && t.id == talent.id);
                        break;
                    case TalentType.Weapon:
                        OwnerProxy.talents.RemoveAll(t => t != null && t.id == talent.id);
                        break;
                }

                talent.Dispose();
                Destroy(talent);
            }
        }
    }
}
