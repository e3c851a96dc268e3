/*
 * Disposes every talent whose id equals talentToRemove. It works on the proxy that owns this
 * action, or on the damaged target's TalentProxy when the event is a damage event and checkTarget
 * is set. The filter skips null entries.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.ActionPipelineActions;

namespace AlmeTro.RPG
{
    public class RemoveTalentAction : Action
    {
        public string talentToRemove;
        public bool   checkTarget;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            if (action is DamageAction)
            {
                DamageAction damageAction = action as DamageAction;

                if (checkTarget)
                {
                    // FindAll builds a separate list first, so the loop runs over that copy even
                    // if disposal changes the proxy's own talents list.
                    List<Talent> talents = damageAction.target.Owner.GetComponent<TalentProxy>().talents.FindAll(t => t != null && t.id == talentToRemove);

                    foreach (Talent t in talents)
                    {
                        t.Dispose();
                    }
                }
                else
                {
                    List<Talent> talents = OwnerProxy.talents.FindAll(t => t != null && t.id == talentToRemove);

                    foreach (Talent t in talents)
                    {
                        t.Dispose();
                    }
                }
            }
            else
            {
                // Non-damage events always act on the owner, whatever checkTarget says.
                List<Talent> talents = OwnerProxy.talents.FindAll(t => t != null && t.id == talentToRemove);

                foreach (Talent t in talents)
                {
                    t.Dispose();
                }
            }
        }
    }
}
