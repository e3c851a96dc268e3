/*
 * Passes only damage actions whose target's owner has a Hero component; every other action fails.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class HitHeroCheck : Filter
    {
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (!(action is DamageAction))
            {
                return false;
            }

            var dmgAct = action as DamageAction;

            // The inner check repeats the same lookup, so either one alone decides the result.
            if (dmgAct.target.Owner.TryGetComponent<Hero>(out var hero))
            {
                if (dmgAct.target.Owner.GetComponent<Hero>() != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
