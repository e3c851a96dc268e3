using System.Collections.Generic;
using AlmeTro.RPG;
using AlmeTro.Talents;
using JALMEFEN.Stats;
using TalvoNo;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // talent actions, given through TalentProxy.AddTalent and raised by the talent's trigger.
    public class TalentActionTests : WorldTest
    {
        readonly List<string> errors;
        public TalentActionTests() => errors = TestWorld.Errors();

        static float HP(Component c) => c.GetComponent<Health>().Attribute.Current;

        // The hero at rest with the gameplay scene's services the actions call: damage numbers, damage tally, healing,
        // summons, curses.
        static Hero Hero(float hp = 500f)
        {
            var hero = TestWorld.Hero(hp: hp);
            RunScene.Services();
            return hero;
        }

        // An ally summoned next to the hero (ScarletSummonManager.AddSummon) from its prefab, its follower idle.
        static TOSTalentProxy Summon(string intlID, float hp = 200f)
        {
            var ally = Object.Instantiate(World.AllyPrefab(intlID, hp: hp));
            ally.follower.moveMode = false;
            ScarletSummonManager.Instance.AddSummon(ally);
            return ally.GetComponent<TOSTalentProxy>();
        }

        static Talent Prefab(string id) => TalentCatalogue.Get(id);

        // an OnHit talent raises the damage of the hero's hit before the enemy takes it.
        [Fact]
        public void AnOnHitDamageModifierRaisesTheDamageTheEnemyTakes()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Owner("Enemy");
            hero.Give(Prefab("fury"));
            TestWorld.Wire();

            TestWorld.Weapon(hero, 20f).Hit(enemy);

            Assert.Equal(470f, HP(enemy));
            TestWorld.None(errors);
        }

        // DamageExtra and BrothersInBlood declare an extra hit on the enemy; BrothersInBlood pays for it with the
        // Bloodmancer ally's HP.
        [Fact]
        public void ExtraDamageFollowsTheHit()
        {
            var hero = Hero().TalentProxy;
            var enemy = TestWorld.Owner("Enemy");
            var bloodmancer = Summon("bloodmancer");
            hero.Give(Prefab("sharpedge"));
            TestWorld.Wire();

            TestWorld.Weapon(hero, 20f).Hit(enemy);
            Assert.Equal(500f - 20f - 15f, HP(enemy));

            hero.Give(Prefab("brothersinblood"));
            TestWorld.Wire();
            TestWorld.Weapon(hero, 20f, "axe").Hit(enemy);
            // 20 + 15 extra, and (20 + level value 1) x 20 HP drained / 100 = 4.2 from the ally's blood
            Assert.Equal(465f - 35f - 4f, HP(enemy));
            Assert.Equal(200f - 20f, HP(bloodmancer));   // the axe's hit drains the ally, the extra hits don't
            TestWorld.None(errors);
        }

        // flat bonuses grow with the hero's lost health, the curse level, the summons, the stacks on the target and
        // a loyalty stat; Dark Accord doubles the lot when Power Bargain is held (for 10 HP), and Finishing Blow raises it by
        // the target's lost health; the hit strips a ward.
        [Fact]
        public void DamageBonusesScaleWithTheirSource()
        {
            var hero = Hero();
            AffixHandler.Instance.currentCurseLevel = 3;
            Summon("skeleton");
            Summon("skeleton");
            var enemy = TestWorld.Owner("Enemy");
            enemy.Give(Prefab("bleed"));
            enemy.Give(Prefab("bleed"));
            enemy.Give(Prefab("ward"));
            hero.Health.RemoveHealth(250f);
            hero.Stats.GetFloatStat("Faith").SetBase(25f);
            foreach (var id in new[] { "bonuses", "darkaccord", "powerbargain" }) hero.TalentProxy.Give(Prefab(id));
            TestWorld.Wire();

            TestWorld.Weapon(hero.TalentProxy, 20f).Hit(enemy);

            // (20 + 5 lost 10% stacks x 2 + curse 3 x 1 + 2 summons x 4 + 2 bleeds x 5 + 25 faith / 10 x 2) x (1 + 50% x 2)
            Assert.Equal(500f - 110f, HP(enemy));
            Assert.Equal(240f, HP(hero));
            Assert.False(enemy.HasTalent("ward"));

            // Finishing Blow adds 10 % to Dark Accord for each tenth of HP the target has lost
            hero.TalentProxy.Give(Prefab("finishingblow"));
            var foe = TestWorld.Owner("Enemy");
            foe.GetComponent<Health>().RemoveHealth(200f);
            TestWorld.Wire();
            TestWorld.Weapon(hero.TalentProxy, 20f).Hit(foe);
            // (20 + 6 lost stacks x 2 + curse 3 + summons 8 + faith 4) x (1 + 50% x 2 x (1 + 4 x 10%)) = 112.8
            Assert.Equal(300f - 113f, HP(foe));
            TestWorld.None(errors);
        }

        // hits taken are answered: Retaliation and the Templar Core strike back at the attacker, Divine Ties heals
        // the hero's allies with a share of the damage.
        [Fact]
        public void HitsTakenAreAnsweredByRetaliationAndHealing()
        {
            var hero = Hero();
            var squire = Summon("squire");
            squire.GetComponent<Health>().RemoveHealth(50f);
            hero.Stats.GetFloatStat("Faith").SetBase(20f);
            var enemy = TestWorld.Owner("Enemy");
            hero.TalentProxy.Give(Prefab("thorns"));
            hero.TalentProxy.Give(Prefab("divineties"));
            TestWorld.Wire();

            TestWorld.Weapon(enemy, 40f).Hit(hero);

            Assert.Equal(460f, HP(hero));
            // retaliation 40 x 50 %; templar 40 x 50 % + 20 faith x (1 + 2 x 10 %)
            Assert.Equal(500f - 20f - 44f, HP(enemy));
            Assert.Equal(160f, HP(squire));
            TestWorld.None(errors);
        }

        // a stat talent converts a share of one of its owner's stats into another, follows the talent's level and is
        // undone when the talent is disposed.
        [Fact]
        public void AStatTalentModifiesTheOwnersStatsUntilDisposed()
        {
            var owner = TestWorld.Owner("Hero");
            var stats = owner.GetComponent<Stats>();
            stats.GetFloatStat("MagicPower").SetBase(50f);

            var talent = owner.Give(Prefab("arcanemight"));
            Assert.Equal(10f, stats.GetFloatStat("PhysicalPower").Current);
            talent.LevelUp();
            Assert.Equal(20f, stats.GetFloatStat("PhysicalPower").Current);
            talent.Dispose();
            Assert.Equal(0f, stats.GetFloatStat("PhysicalPower").Current);
            TestWorld.None(errors);
        }

        // modifiers tied to the owner's health are worked out again on each act (replaced, not stacked) and
        // removed on Dispose; Glass Cannon cuts the max HP.
        [Fact]
        public void HealthBoundStatModifiersFollowTheOwnersHealth()
        {
            var hero = Hero();
            var enemy = TestWorld.Owner("Enemy");
            var armor = hero.Stats.GetFloatStat("Armor");
            var held = hero.TalentProxy.Give(Prefab("bulwark"));
            TestWorld.Wire();
            var claw = TestWorld.Weapon(enemy, 100f);
            claw.afterHitHurtboxToleranceTime = 0f;

            claw.Hit(hero);
            Assert.Equal(4f, armor.Current);          // 400/500: 2 stacks of 10 % lost
            PlayerLoop.Step(0.1f);
            claw.Hit(hero);                            // 96 after 4 % armour: 304/500, 4 stacks
            Assert.Equal(8f, armor.Current);
            held.Dispose();
            Assert.Equal(0f, armor.Current);

            hero.Stats.GetFloatStat("PhysicalPower").SetBase(30f);
            var limiarHeld = hero.TalentProxy.Give(Prefab("limiar"));
            Assert.Equal(750f, hero.Health.Attribute.Max);  // (30 - 20) / 20 = 50 steps x 1 %
            limiarHeld.LevelUp();
            Assert.Equal(1000f, hero.Health.Attribute.Max);
            limiarHeld.Dispose();
            hero.TalentProxy.Give(Prefab("glasscannon"));
            Assert.Equal(250f, hero.Health.Attribute.Max);
            TestWorld.None(errors);
        }

        // one-shot talents on the hero's controller, ultimate meter, armour and summon-scaled power.
        [Fact]
        public void HeroTalentsChangeDashBatModeUltimateAndSummonScaledStats()
        {
            var hero = Hero();
            Summon("skeleton");
            Summon("skeleton");
            var controller = hero.GetComponent<ScarletController>();
            hero.Stats.GetFloatStat("Armor").SetBase(30f);
            hero.Stats.GetFloatStat("PhysicalPower").SetBase(10f);
            hero.special = 10f;

            hero.TalentProxy.Give(Prefab("nightkit"));

            Assert.Equal(3f, controller.DashBonus);
            Assert.True(controller.HasBatMode);
            Assert.Equal(30f, controller.BatSpeedBonus.Current);
            Assert.Equal(6f, controller.TimeInBatForm.Current);
            Assert.Equal(25f, hero.special);
            Assert.Equal(0f, hero.Stats.GetFloatStat("Armor").Current);
            Assert.Equal(6f + 6f, hero.Stats.GetFloatStat("MagicPower").Current);  // 2 summons x 3 twice
            Assert.Equal((10f + 6f) * 1.3f, hero.Stats.GetFloatStat("PhysicalPower").Current, 3);  // + the 30 armour as %

            // the elf racial's bonus of each minute replaces the last: power by day, speed by night
            var clock = World.Scene<JALMEFEN.DayCycle.Time.TimeCounter>("Clock", c => c.enabled = false);
            clock.timeInFloat = 12f;
            hero.TalentProxy.Give(Prefab("elfracial"));
            PlayerLoop.Run(130f, 0.5f);
            Assert.Equal((10f + 6f + 10f) * 1.3f, hero.Stats.GetFloatStat("PhysicalPower").Current, 3);  // 5 x 2, once
            clock.timeInFloat = 22f;
            var speed = hero.Stats.GetFloatStat("MoveSpeed").Current;
            PlayerLoop.Run(60f, 0.5f);
            Assert.Equal((10f + 6f) * 1.3f, hero.Stats.GetFloatStat("PhysicalPower").Current, 3);
            Assert.Equal(speed * 1.05f, hero.Stats.GetFloatStat("MoveSpeed").Current, 3);
            TestWorld.None(errors);
        }

        // a drain talent heals the hero by a share of each hit's damage and echoes "drainecho".
        [Fact]
        public void ADrainTalentHealsTheHeroByAShareOfItsHits()
        {
            var hero = Hero();
            var enemy = TestWorld.Owner("Enemy");
            hero.Health.RemoveHealth(200f);
            hero.TalentProxy.Give(Prefab("vampirism"));
            TestWorld.Wire();
            var echoes = TestWorld.Listen("drainecho");

            TestWorld.Weapon(hero.TalentProxy, 40f).Hit(enemy);

            Assert.Equal(310f, HP(hero));
            Assert.Single(echoes);
            TestWorld.None(errors);
        }

        // heals that answer events: a delayed share of the damage taken, max HP every second kill, max HP filled.
        [Fact]
        public void HealsFollowDamageTakenKillsAndMaxHealth()
        {
            var hero = Hero();
            var enemy = TestWorld.Owner("Enemy");
            hero.TalentProxy.Give(Prefab("secondskin"));
            hero.TalentProxy.Give(Prefab("feast"));
            TestWorld.Wire();

            TestWorld.Weapon(enemy, 50f).Hit(hero);
            Assert.Equal(450f, HP(hero));
            PlayerLoop.Run(0.6f, 0.1f);
            Assert.Equal(460f, HP(hero));

            var sword = TestWorld.Weapon(hero.TalentProxy, 40f);
            for (int i = 0; i < 2; i++)
            {
                var mob = TestWorld.Owner("Mob", 30f);
                mob.GetComponent<Health>().managedDeath = false;
                sword.Hit(mob);
                Assert.True(mob.GetComponent<Health>().isDead);
                Assert.Equal(i == 0 ? 500f : 550f, hero.Health.Attribute.Max);
            }
            Assert.Equal(510f, HP(hero));

            hero.TalentProxy.Give(Prefab("vigor"));
            Assert.Equal(660f, hero.Health.Attribute.Max);
            Assert.Equal(660f, HP(hero));
            TestWorld.None(errors);
        }

        // shells: a bonus on every shell, a shell of 20 % max HP, a shell from the damage dealt, half of each shell
        // copied on the allies; hits strip the enemy's shells; shells end with their time.
        [Fact]
        public void ShellsAreGainedBoostedSharedAndStripped()
        {
            var hero = Hero();
            var squire = Summon("squire");
            var enemy = TestWorld.Owner("Enemy");
            enemy.GetComponent<Health>().AddShell(100f, 10f, "ward");
            foreach (var id in new[] { "sharedward", "thickskin", "bloodshield" }) hero.TalentProxy.Give(Prefab(id));
            TestWorld.Wire();

            hero.TalentProxy.Give(Prefab("aegis"));
            Assert.Equal(150f, hero.Health.Shell);
            Assert.Equal(75f, squire.GetComponent<Health>().Shell);

            TestWorld.Weapon(hero.TalentProxy, 40f).Hit(enemy);
            Assert.Equal(460f, HP(enemy));
            Assert.Equal(165f, hero.Health.Shell);     // + 40 x 25 % x 1.5
            Assert.Equal(82.5f, squire.GetComponent<Health>().Shell, 3);

            PlayerLoop.Run(5.1f, 0.1f);
            Assert.Equal(0f, hero.Health.Shell);
            TestWorld.None(errors);
        }

        // a burn gifted by the hero ticks its damage through its hitbox, an adrenaline shot fills the HP and lets
        // it decay; both stop when their talent is disposed (cleansed) before their time is up.
        [Fact]
        public void DamageAndDecayOverTimeStopWithTheirTalent()
        {
            var hero = Hero();
            Companions.Loyalties().enabled = false;
            var enemy = TestWorld.Owner("Enemy");
            TestWorld.Wire();
            hero.Health.RemoveHealth(400f);

            var burning = enemy.Give(Prefab("burn"), hero.gameObject);
            var pumped = hero.TalentProxy.Give(Prefab("adrenaline"));
            Assert.Equal(400f, HP(hero));              // filled to 500, then 100 of the 400 decays each second
            PlayerLoop.Run(1.5f, 0.1f);
            Assert.Equal(480f, HP(enemy));             // ticks of 10 at 0 s and 1 s
            Assert.Equal(300f, HP(hero));
            burning.Dispose();
            pumped.Dispose();
            PlayerLoop.Run(3f, 0.1f);

            Assert.Equal(480f, HP(enemy));
            Assert.Equal(300f, HP(hero));
            Assert.Empty(enemy.talents);
            TestWorld.None(errors);
        }

        // losses: max HP cut, heals reduced by half, a dying ally traded for the owner's health, skeletons dismissed.
        [Fact]
        public void SacrificesAndLossesTakeHealth()
        {
            var hero = Hero();
            var weak = Summon("squire");
            var skeleton = Summon("skeletonAlly");
            weak.GetComponent<Health>().RemoveHealth(150f);

            var held = hero.TalentProxy.Give(Prefab("bloodtoll"));
            Assert.Equal(480f, hero.Health.Attribute.Max);
            hero.Health.RemoveHealth(300f);
            hero.TalentProxy.Give(Prefab("darkpurpose"));              // heals 40 % of 480, halved
            Assert.True(weak.GetComponent<Health>().isDead);
            Assert.Equal(296f, HP(hero));
            held.Dispose();
            Ambulance.Instance.DealHealing(100f, "potion", hero.gameObject, hero.gameObject);
            Assert.Equal(396f, HP(hero));

            hero.TalentProxy.Give(Prefab("dismiss"));
            Assert.True(skeleton.GetComponent<Health>().isDead);
            TestWorld.None(errors);
        }
    }
}
