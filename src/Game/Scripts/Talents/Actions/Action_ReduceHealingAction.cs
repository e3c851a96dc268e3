/*
 * Turns on healing reduction for the owner's Health and adds this action's amount to the shared
 * healReductionAmount. Dispose subtracts the same amount and clears reduceHealing only when the
 * total drops to zero or below.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace Game.Scripts.Talents.Actions
{
    public class ReduceHealingAction : Action
    {
        public bool canScale;
        public float amount;
        private Health _health;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // A Health found by TryGetComponent replaces the cached one. If none is found, any
            // previously cached Health is kept.
            if (OwnerProxy.gameObject.TryGetComponent(out Health health))
            {
                _health = health;
            }

            if (_health == null)
            {
                return;
            }

            if (canScale)
            {
                // With canScale set, amount becomes the talent's level value, and Dispose later
                // subtracts that same field.
                amount = OwnerTalent.LevelValue<float>();
            }
            
            _health.reduceHealing = true;
            // Each Act adds its amount to the total. Example: actions of 20 and 30 give 50.
            // Disposing the 20 one leaves 30, and reduceHealing stays true.
            _health.healReductionAmount += amount;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_health == null)
            {
                return;
            }
            _health.healReductionAmount -= amount;
            _health.reduceHealing = _health.healReductionAmount > 0f;
        }
    }
}
