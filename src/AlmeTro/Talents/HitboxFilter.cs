/*
 * Filters damage actions by the caster hitbox's faction, alias or element, and death actions by
 * the killing hitbox's alias or element. Only the first enabled mode counts, in the order faction,
 * alias, element, and death actions have no faction mode.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.ActionPipelineActions;

namespace AlmeTro.Talents
{
    public class HitboxFilter : Filter
    {
        public bool useAlias;
        public bool useElement;
        public bool useFaction;
        public bool ignoreSomeAlias;
        public List<string> aliases;
        public List<string> aliasToIgnore;
        public List<HitboxElement> element;
        public List<HitboxElement> elementToIgnore;
        public List<HitboxFaction> faction;

        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            var dmgAct = action as DamageAction;
            if (dmgAct != null)
            {
                if (useFaction)
                {
                    // Either the caster's primary or its secondary faction being in the list is
                    // enough.
                    return faction.Contains(dmgAct.caster.faction) || faction.Contains(dmgAct.caster.secondaryFaction);
                }
                else if(useAlias)
                {
                    // An alias must be listed and also be absent from aliasToIgnore, so listing it
                    // in both lists blocks it.
                    return aliases.Contains(dmgAct.caster.alias) && !aliasToIgnore.Contains(dmgAct.caster.alias);
                }
                else if(useElement)
                {
                    return element.Contains(dmgAct.caster.element) && !elementToIgnore.Contains(dmgAct.caster.element);
                }
            }
            
            // A damage action with no mode enabled reaches this point, fails the DeathAction cast,
            // and returns false.
            var killAct = action as DeathAction;
            if (killAct != null)
            {
                // Death actions without a hitbox fail.
                if (killAct.hitbox != null)
                {
                    if (useAlias)
                    {
                        return aliases.Contains(killAct.hitbox.alias) && !aliasToIgnore.Contains(killAct.hitbox.alias);
                    }
                    else if(useElement)
                    {
                        return element.Contains(killAct.hitbox.element) && !elementToIgnore.Contains(killAct.hitbox.element);
                    }
                }
               
            }

            return false;
        }
    }
}
