/*
 * Checks talent actions that reach past one owner into the world. Scene components such as
 * LevelManager, AffixHandler, ScarletTracker, ScarletSummonManager and ExorcismGlyphHandler are
 * built with Scene<T>. Talents are then given, and each test reads the state those components or
 * the hero hold afterwards. Heroes that need room stand at Away, and foes are placed relative to
 * it. Durations, cooldowns and sight checks advance only through PlayerLoop.Run and Step.
 */
using AlmeTro.RPG;
using com.ootii.Messages;
using Lean.Pool;
using MoreMountains.Feedbacks;
using TalvoNo;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // progression talent actions, summon, skill and effect talent actions, talent helpers in the world.
    public class WorldTalentTests : WorldTest
    {
        static readonly Vector2 Away = new Vector2(-20f, 0f); // where the hero stands, away from what a test builds at the origin
        /// <summary>
        /// Names each scene object after its type.
        /// </summary>
        static T Scene<T>() where T : Component => GartaRel.Example.World.Scene<T>(typeof(T).Name);

        static Talent Prefab(string id) => TalentCatalogue.Get(id);

        // ---- progression talent actions ----

        [Fact]
        public void AScholarTalentRaisesTheRunsXpRateByItsLevel()
        {
            var levels = Scene<LevelManager>();

            TestWorld.Owner("Hero").Give(Prefab("scholar"));

            // The scholar talent leaves the run's xp rate at 1.5.
            Assert.Equal(1.5f, levels.xpRate.Current, 3);
        }

        [Fact]
        public void RefreshEffectLengthensTheTalentItNames()
        {
            var hero = TestWorld.Owner("Hero");
            var smoulder = hero.Give(Prefab("smoulder"));

            hero.Give(Prefab("kindling"));
            hero.Give(Prefab("smoulder"));   // a new stack refreshes the held one: its clock runs the longer time

            // The first smoulder reference sees the change, so the refresh worked on the held
            // instance.
            Assert.Equal(18f, smoulder.time);
            Assert.Equal(18f, smoulder.buffClock.RemainTime, 2);
        }

        [Fact]
        public void ATalentLengtheningAnotherGivesTheTimeBackWhenItRunsOut()
        {
            var hero = TestWorld.Owner("Hero");
            var fervor = hero.Give(Prefab("fervor"));

            hero.Give(Prefab("focus"));
            // While focus is held it lengthens fervor to 17.
            Assert.Equal(17f, fervor.time);
            hero.Give(Prefab("fervor"));   // refreshed while focus holds: its clock runs 17 s

            // After 1.5 s focus has ended and fervor's time is back to 15, while its clock,
            // started at 17 by the refresh, has 17 - 1.5 = 15.5 left.
            PlayerLoop.Run(1.5f, 0.1f);
            Assert.False(hero.HasTalent("focus"));
            Assert.Equal(15f, fervor.time);
            Assert.Equal(15.5f, fervor.buffClock.RemainTime, 1);
        }

        [Fact]
        public void DestroyWeaponsTakesTheLeastDamagingWeaponAwayWithItsEffects()
        {
            var hero = TestWorld.Hero(Away).TalentProxy;
            var enemy = TestWorld.Owner("Enemy");
            RunScene.Assets();
            var tracker = Scene<ScarletTracker>();
            hero.Give(Prefab("axe"));
            hero.Give(Prefab("wand"));
            // Damage per weapon is set by hand; the wand, at 40 against the axe's 900, deals the
            // least.
            tracker.damageByWeapon["axe"] = 900f;
            tracker.damageByWeapon["wand"] = 40f;
            TestWorld.Wire();
            int procs = 0;
            MessageDispatcher.AddListener("wandproc", m => procs++);

            // After sacrifice, the next hit raises no wandproc, so the wand's effects went with
            // it.
            hero.Give(Prefab("sacrifice"));
            TestWorld.Weapon(hero, 10f).Hit(enemy);

            Assert.True(hero.HasTalent("axe"));
            Assert.False(hero.HasTalent("wand"));
            Assert.Equal(0, procs);
        }

        [Fact]
        public void CurseTalentsDrawACurseAndRaiseTheCurseLevelThatScalesTriggerLimits()
        {
            var affixes = Scene<AffixHandler>();
            // The only curse config, at curse level 2, is the one pact can draw.
            affixes.curses.Add(new AffixConfig { curseID = "frailty", curseLevel = 2 });
            var hero = TestWorld.Owner("Hero");

            var heldPact = hero.Give(Prefab("pact"));
            var heldTithe = hero.Give(Prefab("tithe"));

            Assert.Equal("frailty", Assert.Single(affixes.currentCurses).curseID);
            Assert.Equal(2f, heldPact.persistantValue);
            Assert.Equal(3, affixes.currentCurseLevel);
            // With the curse level at 3, tithe's trigger limit is 1 + 4 x 3 = 13.
            Assert.Equal(1 + 4 * 3, heldTithe.triggerLimit);
        }

        // ---- summon, skill and effect talent actions ----

        [Fact]
        public void ASummonTalentCallsItsAllyToTheHerosSide()
        {
            var hero = TestWorld.Hero(Away);
            var summons = Scene<ScarletSummonManager>();

            hero.TalentProxy.Give(Prefab("raiseskeleton"));
            // Half a second for the summon to arrive.
            PlayerLoop.Run(0.5f, 0.05f);

            var ally = Assert.Single(summons.allies);
            Assert.Equal("skeletonAlly", ally.intlID);
            Assert.True(ally.gameObject.activeInHierarchy);
            // Placed 1.9 to 4.1 units from the hero, and listed among the hero's proxy children.
            Assert.InRange(Vector3.Distance(ally.transform.position, hero.transform.position), 1.9f, 4.1f);
            Assert.Contains(ally.GetComponent<AlmeTro.Talents.TOSTalentProxy>(), hero.TalentProxy.children);
        }

        [Fact]
        public void EachSummonIsReplicatedAndAFullRosterGivesUpItsOldestMinion()
        {
            var hero = TestWorld.Hero(Away).TalentProxy;
            var summons = Scene<ScarletSummonManager>();
            hero.Give(Prefab("echoofbones"));
            TestWorld.Wire();

            hero.Give(Prefab("raiseskeleton"));
            // The skeleton and its replica: the original fills 2 slots and the replica none.
            Assert.Equal(new[] { 2, 0 }, summons.allies.ConvertAll(a => a.slots));
            var first = summons.allies[0];

            hero.Give(Prefab("bonecall")); // 2 + 2 slots > 3: the oldest skeleton goes; the echo is on cooldown
            // The removed skeleton is deactivated, not destroyed, and recorded as the last removed
            // ally.
            Assert.False(first.gameObject.activeSelf);
            Assert.Same(first.gameObject, summons.lastRemovedAlly);
            Assert.Equal(new[] { 0, 2 }, summons.allies.ConvertAll(a => a.slots));
        }

        [Fact]
        public void AReplicatedGiftFromTheHerosOwnTalentReachesHisAllies()
        {
            var hero = TestWorld.Owner("Hero");
            var ally = TestWorld.Owner("Ally");
            // Made a child of the hero's proxy, which is how the replicated gift reaches it.
            hero.AddChild(ally);

            hero.Give(Prefab("blessing"));

            Assert.True(hero.HasTalent("holyaura"));
            Assert.True(ally.HasTalent("holyaura"));
        }

        [Fact]
        public void AnFxTalentShowsItsEffectOnTheOwnerUntilItsTimingEnds()
        {
            var hero = TestWorld.Owner("Hero");

            hero.Give(Prefab("halo"));
            PlayerLoop.Step(0.1f);
            // One step in, the halo's feedback is under the owner; 1.2 s later it is gone.
            Assert.NotNull(hero.GetComponentInChildren<MMFeedbacks>());

            PlayerLoop.Run(1.2f, 0.1f);
            Assert.Null(hero.GetComponentInChildren<MMFeedbacks>());
        }

        // ---- talent helpers in the world ----

        [Fact]
        public void EnoughExorcismsGrantTheHeroSoulEnhancement()
        {
            var hero = TestWorld.Hero(Away).TalentProxy;
            var glyph = Scene<ExorcismGlyphHandler>();
            glyph.maxStacks = 2;
            glyph.SoulEnhancementPrefab = Prefab("soulenhancement").gameObject;
            // 1.5 s pass before the first exorcism, and again before the third.
            PlayerLoop.Run(1.5f, 0.1f);

            MessageDispatcher.SendMessage("onexorcismproc");
            MessageDispatcher.SendMessage("onexorcismproc"); // an echo of the same exorcism
            // The two messages sent together count as one stack, short of maxStacks 2; the later
            // one reaches it.
            Assert.False(hero.HasTalent("soulenhancement"));

            PlayerLoop.Run(1.5f, 0.1f);
            MessageDispatcher.SendMessage("onexorcismproc");
            Assert.True(hero.HasTalent("soulenhancement"));
        }

        [Fact]
        public void GodTouchCallsForItsBlessingWhileAFoeIsInSightButNotOnCooldown()
        {
            var hero = TestWorld.Hero(Away).TalentProxy;
            var power = hero.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("PhysicalPower");
            hero.Give(Prefab("godtouch"));
            WorldTalents.GodTouch(hero.gameObject);
            var foe = TestWorld.Foe(Away + new Vector2(2f, 0f));   // in its sight line
            int calls = 0;
            MessageDispatcher.AddListener("godtouchtrigger", m => calls++);

            PlayerLoop.Run(0.3f, 0.1f);
            Assert.True(calls > 0);
            // Repeated calls give a single +10 Physical Power, not one per call.
            Assert.Equal(10f, power.Current - power.Base);   // its blessing, one copy: +10 Physical Power

            // godtouchsave starts a cooldown: no call in the next 2.5 s, calls again within the 2
            // s after.
            MessageDispatcher.SendMessage("godtouchsave");
            PlayerLoop.Step(0.1f);
            calls = 0;
            PlayerLoop.Run(2.5f, 0.1f);
            Assert.Equal(0, calls);
            PlayerLoop.Run(2f, 0.1f);
            Assert.True(calls > 0);

            hero.Give(Prefab("godtouchgift"));
            PlayerLoop.Step(0.1f);
            Assert.True(hero.HasTalent("godtouchgift"));
            // The gift stays while the foe exists and is taken off within 0.3 s of the foe being
            // destroyed.
            Object.Destroy(foe);
            PlayerLoop.Run(0.3f, 0.1f);
            Assert.False(hero.HasTalent("godtouchgift"));
        }

        [Fact]
        public void TheConsecrationGlyphEmpowersTheHeroWhileFoesStandInIt()
        {
            var hero = TestWorld.Hero(Away);
            hero.TalentProxy.Give(Prefab("holyencouragement"));
            WorldTalents.ConsecrationGlyph(hero.gameObject);
            var foe = TestWorld.Foe(Away + new Vector2(2f, 0f));
            var power = hero.Stats.GetFloatStat("PhysicalPower");

            // 0.8 s with the foe in the glyph brings both powers to 15; 0.2 s after the foe is
            // destroyed, Physical Power is back to 0.
            PlayerLoop.Run(0.8f, 0.1f);
            Assert.Equal(15f, power.Current);
            Assert.Equal(15f, hero.Stats.GetFloatStat("MagicPower").Current);

            Object.Destroy(foe);
            PlayerLoop.Run(0.2f, 0.1f);
            Assert.Equal(0f, power.Current);
        }

        [Fact]
        public void EndingTheDualGunHoldStopsItsEffects()
        {
            var hero = TestWorld.Hero(Away);
            // Both effects are spawned from LeanPool.
            var hold = LeanPool.Spawn(WorldTalents.DualGunHold());
            var polaris = LeanPool.Spawn(WorldTalents.Polaris());

            MessageDispatcher.SendMessage("EndDualGunHold");
            PlayerLoop.Step(0.1f);

            // The hold is deactivated and polaris is destroyed, which Unity's == null check
            // reports; a feedback still sits under the hero.
            Assert.False(hold.activeSelf);
            Assert.True(polaris == null);
            Assert.NotNull(hero.GetComponentInChildren<MMFeedbacks>());
        }
    }
}
