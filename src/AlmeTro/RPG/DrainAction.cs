/*
 * Heals the acting proxy's unit after a damage action, by an amount that is fixed, a percentage of
 * the damage, or scaled by talent level, and then sends a "drainecho" message. Later rules
 * override earlier ones: a scaled amount replaces the base amount. A vampire racial holding the
 * bloodexchange talent then adds a percentage on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using GartaRel;
using UnityEngine;
using com.ootii.Messages;

namespace AlmeTro.RPG
{
    public class DrainAction : TalvoNo.Action
    {
        public bool canScale;
        public bool talentScale;
        public bool actionScale;
        public List<float> scale;
        public bool flatValue;
        public bool percentageValue;
        public float drainValue;
        private Health _healTarget;
        public bool vampireRacial;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            if (!(action is DamageAction))
            {
                return;
            }

            var dmgAction = action as DamageAction;

            _healTarget = proxy.gameObject.GetComponent<Health>();

            float drainAmount = drainValue;


            // The base percentage uses the integer damage: damage 80 with drainValue 25 heals 20.
            if (!flatValue && percentageValue) 
                drainAmount = dmgAction.damage.CurrentInt * (drainValue / 100);


            if (canScale)
            {
                OwnerTalent.TalentLevelCheck();

                // If both talentScale and actionScale are set, the actionScale result wins because
                // it is computed last.
                if (talentScale)
                {
                    if (flatValue)
                        drainAmount = OwnerTalent.LevelValue<float>();

                    else
                        drainAmount = dmgAction.damage.Current * OwnerTalent.LevelValue<float>() / 100;
                }

                if (actionScale)
                {
                    // scale is indexed by talent level, so it needs an entry for every level in
                    // use.
                    if (flatValue)
                        drainAmount = scale[OwnerTalent.talentLevel];

                    else
                        drainAmount = dmgAction.damage.Current * scale[OwnerTalent.talentLevel] / 100;
                }
            }

            if (vampireRacial)
            {
                if (Hero.Instance.TalentProxy.HasTalent("bloodexchange"))

                {
                    Talent bloodExchange = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t != null && t.id == "bloodexchange");

                    // Example: a drain of 20 with a bloodexchange value of 50 becomes 30.
                    if (bloodExchange != null)
                        drainAmount += (drainAmount * (bloodExchange.LevelValue<float>() / 100));
                }

            }


            Ambulance.Instance.DealHealing(drainAmount, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, true);

            MessageDispatcher.SendMessage("drainecho");
        }
    }
}
