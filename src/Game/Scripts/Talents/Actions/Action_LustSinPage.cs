/*
 * Moves the hero's armor into power. It reads the current Armor and MagicArmor values, puts a −100
 * flat-percentage modifier on each armor stat, and adds the values it read as flat-percentage
 * modifiers on PhysicalPower and MagicPower. All four modifiers share _tempId.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using AlmeTro.ActionPipelineActions;
using UnityEngine;

using Hero = AlmeTro.RPG.Hero;

namespace Game.Scripts.Talents.Actions
{
    public class LustSinPage : Action
    {
        public TOSRpg.ExistingStats physicalArmor;
        public TOSRpg.ExistingStats magicArmor;
        public TOSRpg.ExistingStats physicalDmg;
        public TOSRpg.ExistingStats magicalDmg;
        private FloatStat _physicalArmor;
        private FloatStat _magicArmor;
        private FloatStat _physicalDmg;
        private FloatStat _magicalDmg;
        private float _drainedPhysical;
        private float _drainedMagical;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // The stats are fetched by literal name; the serialized ExistingStats fields are not
            // consulted.
            _physicalArmor = Hero.Instance.Stats.GetFloatStat("Armor");
            _magicArmor = Hero.Instance.Stats.GetFloatStat("MagicArmor");
            _physicalDmg = Hero.Instance.Stats.GetFloatStat("PhysicalPower");
            _magicalDmg = Hero.Instance.Stats.GetFloatStat("MagicPower");

            // The values are captured before the armor modifiers are added, so the power bonus
            // reflects the armor as it stood before this action.
            _drainedPhysical = _physicalArmor.Current;
            _drainedMagical = _magicArmor.Current;
            
            _physicalArmor.AddModifier(new AttributeModifier(-100f, _tempId, 0, AttributeType.FlatPercentage));
            _magicArmor.AddModifier(new AttributeModifier(-100f, _tempId, 0, AttributeType.FlatPercentage));
            // Example: armor 40 and magic armor 25 give +40% physical power and +25% magic power.
            _physicalDmg.AddModifier(new AttributeModifier(_drainedPhysical, _tempId, 0, AttributeType.FlatPercentage));
            _magicalDmg.AddModifier(new AttributeModifier(_drainedMagical, _tempId, 0, AttributeType.FlatPercentage));
        }
    }
}
