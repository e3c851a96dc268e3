/*
 * Adds a percentage bonus to the owner's Health.shellBonusAmount when the action runs and takes
 * the same amount off again in Dispose. The value is written as a percent, so 25 becomes 0.25.
 */
using System;
using TalvoNo;
using GartaRel.Masteries;
using AlmeTro.RPG;
using UnityEngine;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class ShellBonusAction : Action
    {
        public bool canScale;
        public float value;
        
        Health _health;
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (OwnerProxy.gameObject.TryGetComponent(out Health health))
            {
                _health = health;
            }
            // With canScale the level value overwrites the field, and Dispose subtracts that
            // stored value, so the removal matches the last amount added.
            if (canScale) value = OwnerTalent.LevelValue<float>();
            
            // Each Act adds another share; Dispose removes one.
            _health.shellBonusAmount += value / 100;
            Debug.Log($"bonus {value/100}");

        }

        public override void Dispose()
        {
            base.Dispose();
            _health.shellBonusAmount -= value / 100;
        }
    }
}
