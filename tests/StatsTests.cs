using JALMEFEN.Stats;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    // J06: a stat's Current = base, base %, flat, flat %, %, clamped; modifiers come and go by source.
    public class StatsTests : WorldTest
    {
        [Fact]
        public void ModifiersFromATalentChangeTheStatUntilRemoved()
        {
            var stats = new GameObject("Hero").AddComponent<Stats>();
            stats.BuildFloatStat("Power", new FloatStat("Power", 100f));
            var power = stats.GetFloatStat("Power");

            power.AddModifier(new AttributeModifier(10f, "relic", type: AttributeType.BasePercentage));
            power.AddModifier(new AttributeModifier(5f, "relic", type: AttributeType.Flat));
            power.AddModifier(new AttributeModifier(10f, "talent", type: AttributeType.FlatPercentage));
            power.AddModifier(new AttributeModifier(10f, "talent", type: AttributeType.Percentage));
            Assert.Equal(139.15f, power.Current, 3);

            power.RemoveModifier("talent");
            Assert.Equal(115f, power.Current, 3);
        }

        [Fact]
        public void CurrentIsClampedToTheStatsRange()
        {
            var speed = new FloatStat("MoveSpeed", 5f, minValue: 1f, maxValue: 10f);
            speed.AddModifier(new AttributeModifier(-90f, "curse", type: AttributeType.Flat));
            Assert.Equal(1f, speed.Current);
        }
    }
}
