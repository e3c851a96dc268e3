/*
 * A talent filter that passes or blocks an action depending on whether a chosen character owns any
 * talent whose id is in talentId. For a DamageAction, checkEnemy selects the owner of either the
 * target or the caster. For a DeathAction with checkEnemy set, it checks the dying Health's
 * object. For every other action, it checks the proxy passed in. It returns false when no proxy is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using UnityEngine;
using ActionPipelineActions = AlmeTro.ActionPipelineActions;
using TalentCheckType = AlmeTro.Talents.TalentCheckType;

namespace AlmeTro.Talents
{
    public class TalentCheckFilter : TalvoNo.Filter
    {
        public List<String> talentId;
        public bool checkEnemy;
        public TalentCheckType checkType;

        /// <summary>
        /// Only TalentExists and TalentDoesntExist are answered, and any other checkType falls
        /// through to false. Example: with talentId {"x","y"} and a target holding talents x and z,
        /// the count is 1, so TalentExists returns true and TalentDoesntExist returns false.
        /// </summary>
        public override bool Validate(JALMEFEN.ActionPipelineSystem.IAction action, TalvoNo.TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if(action is JALMEFEN.HitboxSystem.DamageAction damageAction)
            {
                var target = checkEnemy ? damageAction.target.Owner.GetComponent<TalvoNo.TalentProxy>() : damageAction.caster.Owner.GetComponent<TalvoNo.TalentProxy>();
                if(target == null)
                    return false;
                switch(checkType)
                {
                    case TalentCheckType.TalentExists:
                        return target.talents.Count(t => talentId.Contains(t.id)) > 0;
                    case TalentCheckType.TalentDoesntExist:
                        return target.talents.Count(t => talentId.Contains(t.id)) == 0;
                }
            }
            else
            {
                TalentProxy target = proxy;
                if(action is ActionPipelineActions.DeathAction deathAction)
                {
                    // Without checkEnemy, a death check looks at the proxy the filter was called
                    // with rather than at the dying object.
                    target = checkEnemy ? deathAction._health.GetComponent<TalvoNo.TalentProxy>() : proxy;
                }
                if(target == null)
                    return false;
                
                switch(checkType)
                {
                    case TalentCheckType.TalentExists:
                        return target.talents.Count(t => talentId.Contains(t.id)) > 0;
                    case TalentCheckType.TalentDoesntExist:
                        return target.talents.Count(t => talentId.Contains(t.id)) == 0;
                }
            }

            return false;
        }
    }
}
