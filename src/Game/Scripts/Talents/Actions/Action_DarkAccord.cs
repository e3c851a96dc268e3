/*
 * Adds a percentage damage modifier to damage actions, starting from this talent's level value.
 * Two other hero talents can raise that value: one spends hero health for a boost, the other
 * scales with how much health the target has lost in fixed steps.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using TalvoNo;
using UnityEngine;
using AlmeTro.RPG;
using Hero = AlmeTro.RPG.Hero;


namespace Game.Scripts.Talents.Actions
{
    public class DarkAccord : Action
    {
        private float _healthFraction;
        private int _lostHealthStacks;
        private int _maxHealthStacks;
        private int _curHealthStacks;
        private float _healthAmount;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // Other action types still run the base behaviour but get no modifier.
            if (action is not DamageAction damageAction) return;

            float value = OwnerTalent.LevelValue<float>();
            
            // Each qualifying hit costs the hero 10 health.
            if (Hero.Instance.TalentProxy.HasTalent("powerbargain") && Hero.Instance.Health.Normalized > 20f)
            {
                float powerBargainValue = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t != null && t.id == "powerbargain").LevelValue<float>();
                value += value * (powerBargainValue / 100);
                Hero.Instance.Health.RemoveHealth(10f);
            }

            if (Hero.Instance.TalentProxy.HasTalent("finishingblow"))
            {
                var targetHealth = damageAction.target.Owner.GetComponent<Health>();
                _healthAmount = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t != null && t.id == "finishingblow").LevelValue<float>();
                _healthFraction = targetHealth.Attribute.Max * (_healthAmount/100);
                // Example: finishingblow value 10 and target max 200 give steps of 20; at 130
                // current that is 6 of 10 steps, so 4 lost steps add 40% of value.
                _curHealthStacks = Mathf.FloorToInt(targetHealth.Attribute.Current / _healthFraction);
                _maxHealthStacks = Mathf.FloorToInt(targetHealth.Attribute.Max / _healthFraction);
                _lostHealthStacks = _maxHealthStacks - _curHealthStacks;
                value += value * ((_healthAmount * _lostHealthStacks) / 100);
            }

            // The final value, tagged with talentId, is applied as a FlatPercentage modifier.
            damageAction.damage.AddModifier(new AttributeModifier(value, talentId, 0, JALMEFEN.Stats.AttributeType.FlatPercentage));
        }
    }
}
