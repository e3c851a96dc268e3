using JALMEFEN.Stats;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // a stat's Current = base, base %, flat, flat %, %, clamped; modifiers come and go by source.
    public class StatsTests : WorldTest
    {
        [Fact]
        public void ModifiersFromATalentChangeTheStatUntilRemoved()
        {
            var stats = new GameObject("Hero").AddComponent<Stats>();
            stats.BuildFloatStat("Power", new FloatStat("Power", 100f));
            var power = stats.GetFloatStat("Power");

            // 100 x 1.1 = 110, + 5 = 115, x 1.1 = 126.5, x 1.1 = 139.15, in the order given at the
            // class
            power.AddModifier(new AttributeModifier(10f, "relic", type: AttributeType.BasePercentage));
            power.AddModifier(new AttributeModifier(5f, "relic", type: AttributeType.Flat));
            power.AddModifier(new AttributeModifier(10f, "talent", type: AttributeType.FlatPercentage));
            power.AddModifier(new AttributeModifier(10f, "talent", type: AttributeType.Percentage));
            Assert.Equal(139.15f, power.Current, 3);

            // removing by source takes both "talent" modifiers off, leaving 110 + 5
            power.RemoveModifier("talent");
            Assert.Equal(115f, power.Current, 3);
        }

        [Fact]
        public void CurrentIsClampedToTheStatsRange()
        {
            var speed = new FloatStat("MoveSpeed", 5f, minValue: 1f, maxValue: 10f);
            // 5 - 90 = -85, held at the minimum of 1
            speed.AddModifier(new AttributeModifier(-90f, "curse", type: AttributeType.Flat));
            Assert.Equal(1f, speed.Current);
        }
        // A timed buff through the stats' timed-modifier handler: refreshing it (same source) replaces it, it does not
        // stack; when its time is up the loop takes it off and OnTimeEnd fires once.
        [Fact]
        public void ATimedModifierRefreshesInsteadOfStackingAndEnds()
        {
            var stats = new GameObject("Hero").AddComponent<Stats>();
            stats.BuildFloatStat("AttackSpeed", new FloatStat("AttackSpeed", 100f));
            var speed = stats.GetFloatStat("AttackSpeed");
            var handler = stats.gameObject.AddComponent<StatsTimedModifiersHandler>();
            int ended = 0;

            // the 2 s "frenzy" replaces this 1 s one, so the 1 s timer never ends it
            handler.AddTimeModifier(new TimedModifier(speed, new AttributeModifier(50f, "frenzy"), 1f));
            var refreshed = new TimedModifier(speed, new AttributeModifier(50f, "frenzy"), 2f);
            refreshed.OnTimeEnd += () => ended++;
            handler.AddTimeModifier(refreshed);
            Assert.Equal(150f, speed.Current);
            // at 1.5 s the replaced 1 s timer would have run out; the bonus stays because the 2 s
            // one holds it
            PlayerLoop.Run(1.5f, 0.05f);
            Assert.Equal(150f, speed.Current);
            PlayerLoop.Run(1f, 0.05f);
            // after 2.5 s the 2 s modifier is off; only the refreshed timer carries the counter,
            // so 1 means it ended exactly once
            Assert.Equal(100f, speed.Current);
            Assert.Equal(1, ended);
        }

        // The health pool: its max follows the modifiers, and what is added or removed stays between 0 and that max.
        [Fact]
        public void AHealthPoolStaysBetweenZeroAndItsModifiedMax()
        {
            var hp = new PoolStat("Health", 100f, 0f, 99999f);
            hp.AddModifier(new AttributeModifier(50f, "vigour", type: AttributeType.BasePercentage));
            hp.AddModifier(new AttributeModifier(20f, "relic", type: AttributeType.Flat));
            // Restore fills to the modified max: 100 x 1.5 + 20 = 170
            hp.Restore();
            Assert.Equal(170f, hp.Current);
            // the pool stops at 0 rather than going below it
            hp.Remove(500f);
            Assert.Equal(0f, hp.Current);
            hp.Add(30f);
            // 30 then 500 added are held at the max of 170
            hp.Add(500f);
            Assert.Equal(170f, hp.Current);
            hp.RemoveModifier("relic");
            // the max drops to 100 x 1.5 without the relic's 20
            Assert.Equal(150f, hp.Max);
        }
    }
}
