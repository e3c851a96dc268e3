/*
 * Kills the related unit with the lowest health fraction, then heals the owner through the
 * Ambulance singleton by the talent's level value as a percent of the owner's maximum health.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using com.ootii.Messages;
using GartaRel;

namespace AlmeTro.RPG
{
    public class DarkPurposeAction : TalvoNo.Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // Starting at 1 means a unit at full health is never picked, so if every related unit
            // is at full health, or there are none, nothing happens.
            float lowHealth = 1;

            Health lowestUnit = null;

            foreach (TalentProxy unit in OwnerProxy.Relationships)
            {
                Health health = unit.GetComponent<Health>();  
                float fraction = health.Attribute.Current / health.Attribute.Max;
                if (fraction < lowHealth)
                {
                    lowHealth = fraction;
                    lowestUnit = health;
                }
            }

            if (lowestUnit == null)
                return;

            lowestUnit.Kill();

            Health healingTarget = OwnerProxy.GetComponent<Health>();

            // Example: Max 400 with level value 25 heals 100.
            Ambulance.Instance.DealHealing(healingTarget.Attribute.Max * OwnerTalent.LevelValue<float>() / 100, OwnerTalent.id, OwnerProxy.gameObject, healingTarget.gameObject, true, false);
        }
    }
}
