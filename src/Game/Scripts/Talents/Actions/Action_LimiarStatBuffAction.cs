/*
 * Adds a modifier to the owner's health attribute that grows with how far a chosen stat exceeds a
 * threshold. Act caches the owner's Health and computes the modifier. Level increments recompute
 * it, and Deny and Dispose remove it through the shared _tempId. Act must run before
 * OnLevelIncrement or Deny, because _health is only assigned in Act.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace Game.Scripts.Talents.Actions
{
    public class LimiarStatBuffAction : Action
    {
        public bool canScale;
        public bool ignoreDeny;
        public bool remove;
        public float threshold;
        public TOSRpg.ExistingStats baseStat;
        private FloatStat _stat1;
        public float increase;
        private Health _health;
        public AttributeType type;
        
        public override void OnLevelIncrement()
        {
            base.OnLevelIncrement();
            Execute();
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            _health = OwnerProxy.GetComponent<Health>();
            Execute();
        }

        public void Execute()
        {
            // The stat is looked up on the owner's Stats component by the enum member's name.
            _stat1 = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(baseStat.ToString());
            if (canScale)
            {
                // With canScale set, the serialized increase is overwritten by the talent's
                // current level value on every run.
                increase = OwnerTalent.LevelValue<float>();
            }

            // With remove set, the previous modifier is taken off first, so a level-up
            // recomputation replaces the bonus instead of stacking a second one.
            if (remove)
            {
                _health.Attribute.RemoveModifier(_tempId);
            }

            int currentStatValue = _stat1.CurrentInt;

            
            // At or below the threshold, no modifier is added at all.
            if (currentStatValue > threshold)
            {
                // The integer stat mixes with the float threshold, so the division is in floating
                // point. Example: stat 150 and threshold 100 give (50/100) × 100 = 50. With
                // increase 0.5, the modifier is 25.
                float result2 = ((currentStatValue - threshold) / threshold) * 100;
                float result = increase * result2;
                
                _health.Attribute.AddModifier(new AttributeModifier(result, _tempId, 0, type));
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_health != null)
            {
                _health.Attribute.RemoveModifier(_tempId);
            }
        }

        /// <summary>
        /// The modifier stays in place when ignoreDeny is set. Otherwise a denied pipeline takes it
        /// off.
        /// </summary>
        public override void Deny(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Deny(talentId, action, proxy, isEmitter, handler, hook);

            if (ignoreDeny) return;
            _health.Attribute.RemoveModifier(_tempId);
        }

    }
}
