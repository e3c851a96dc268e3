// from the start: the catalogue's weapons keep hitting over a run; the offer of a weapon held twice
// is taken; an interval talent keeps its interval when a stack is added; every skill shape is cast by a talent or weapon
// of the catalogue; each class weapon calls its mastery; pact draws one of the run's curses; thorns, divineties and
// brothersinblood act in the run's scene.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlmeTro.RPG;
using com.ootii.Messages;
using GartaRel.Masteries;
using GartaRel.Talents;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public class CatalogueRunTests : WorldTest
    {
        /// <summary>
        /// Every run here steps the loop in fixed 0.02 s frames, so timings compare across tests.
        /// </summary>
        static void Run(float seconds) => PlayerLoop.Run(seconds, 0.02f);

        // Mobs around the run's hero, hit by the weapons as the start's mobs are (their hurtbox key).
        static List<AlmeTro.Talents.TOSTalentProxy> Mobs(params (float x, float y)[] at) => at.Select(p =>
        {
            var mob = TestWorld.Enemy(new Vector2(p.x, p.y));
            // Without the "enemy" key the catalogue's hitboxes would pass through these mobs.
            mob.GetComponent<Hurtbox>().keys.Add("enemy");
            return mob;
        }).ToList();

        static Dictionary<string, float> Tally => ScarletTracker.Instance.damageByWeapon;

        [Fact]
        public void TheArsenalKeepsHittingOverARun()
        {
            var log = new StringWriter();
            // A fresh temp folder each run keeps saves from one run out of the next. The queued
            // lines are typed in order, so the hero is immortal before the kit comes.
            Program.Play(45f, new ConcurrentQueue<string>(new[] { "Immortal", "AddKit arsenal" }), log, Path.Combine(Path.GetTempPath(), "arsenal-" + Guid.NewGuid().ToString("N")));

            // A source name may hold spaces, so only the last space splits name from total. For
            // example, "holy water 40" gives "holy water" and 40.
            var lines = Regex.Matches(log.ToString(), "damage by source: (.*)").Select(m => m.Groups[1].Value.Split(", ")
                .ToDictionary(e => e[..e.LastIndexOf(' ')], e => float.Parse(e[(e.LastIndexOf(' ') + 1)..]))).ToList();
            // Four lines at least make lines[2] a middle line, distinct from the last one.
            Assert.True(lines.Count >= 4, log.ToString());
            // A weapon may not have hit by the first line, so that line reads 0 for it. The middle
            // and last lines must hold every weapon, or the indexer throws and the test fails.
            foreach (var weapon in TalentCatalogue.Weapons.Append("dagger"))   // from the first 10 s to the middle, and on to the end
                Assert.True(lines[0].GetValueOrDefault(weapon) < lines[2][weapon] && lines[2][weapon] < lines[^1][weapon], weapon + "\n" + log);
        }

        [Fact]
        public void TheOfferOfAHeldWeaponsLevelFourCopyIsTaken()
        {
            var errors = TestWorld.Errors();
            // With start false, the level-up offers are built before the scene starts.
            TestWorld.Play(RunScene.BuildHero(starterKit: TestWorld.Kit("ninn-kit")), start: false);
            var offers = RunScene.BuildLevelUpUi();
            TestWorld.Start();
            var proxy = Hero.Instance.TalentProxy;
            // Single: only one dagger is held before the second copy is added.
            var first = proxy.talents.Single(t => t.id == "dagger");
            proxy.AddTalent(TalentCatalogue.Get("dagger").gameObject);   // AddTalent dagger while it is held: a second copy
            for (var i = 0; i < 4; i++) first.LevelUp();

            ScarletLevel.Instance.points = 2;
            offers.Init(new[] { TalentCatalogue.Get("dagger") });   // the card shows the held copy's next level
            Menus.Click(offers.talents[0].Button);

            // Taking the offer leaves both copies as they were, the first at 4 and the added copy
            // at 0, and spends one of the two points.
            Assert.Equal(new[] { 4, 0 }, proxy.talents.Where(t => t.id == "dagger").Select(t => t.talentLevel));
            Assert.Equal(1, ScarletLevel.Instance.points);
            RunScene.BuildChestUi().Init(new List<Talent> { TalentCatalogue.Get("dagger") });   // a chest's card shows it too
            TestWorld.None(errors);
        }

        [Fact]
        public void AnIntervalTalentKeepsItsIntervalWhenAStackIsAdded()
        {
            var hero = TestWorld.Gameplay().TalentProxy;
            var first = hero.Give(TalentCatalogue.Get("seekers"));
            hero.Give(TalentCatalogue.Get("seekers"));

            Assert.Equal(2, hero.talents.Count(t => t.id == "seekers"));
            // The second stack must not cancel the first copy's scheduled OnInterval.
            Assert.True(first.IsInvoking("OnInterval"));
        }

        [Fact]
        public void TheCataloguesWeaponsAndTalentsCastEverySkillShape()
        {
            var hero = TestWorld.Gameplay();
            // The mobs stand in four directions and distances, so each shape has a foe in reach.
            var mobs = Mobs((2f, 0f), (-2f, 0f), (0f, 2.5f), (2f, -2f));
            foreach (var id in new[] { "bloodring", "froststaff", "judgement", "flask", "warbanner", "seekers", "smite", "repulse" })
                hero.TalentProxy.Give(TalentCatalogue.Get(id));
            Run(4f);
            // Distances are taken before the hit, so the push from repulse is measured against
            // them.
            var at = mobs.Select(m => m.transform.position.magnitude).ToList();
            TestWorld.Weapon(mobs[0], 1f).Hit(hero);   // repulse answers a hit taken
            Run(2.5f);

            // circle, chain, rain, grenade (its blast), guided and sensor strike hit; the buff is held
            Assert.Empty(new[] { "bloodring", "froststaff", "judgement", "flask", "seekers", "smite" }.Except(Tally.Keys));
            Assert.True(hero.TalentProxy.HasTalent("valor"));
            Assert.True(mobs[0].transform.position.magnitude > at[0] + 0.5f);   // the force field pushed it away
        }

        [Fact]
        public void SunrayDrawsItsBeamToTheFoeItAimsAtAndTheBeamGoesAway()
        {
            var hero = TestWorld.Gameplay();
            // A mob at (3, 4) stands 5 units away.
            var mob = Mobs((3f, 4f))[0];   // 5 u away: within the beam's 8
            hero.TalentProxy.Give(TalentCatalogue.Get("sunray"));
            Run(5.2f);   // its first beam, a cooldown on
            // Single: exactly one beam exists after one cooldown.
            var beam = Object.FindObjectsOfType<JALMEFEN.Skills.Laser>().Single().GetComponent<LineRenderer>();
            Assert.True(Vector3.Distance(beam.GetPosition(1), mob.transform.position) < 0.6f, beam.GetPosition(1).ToString());   // on its edge
            // A further 1.5 s is enough for the beam to be removed.
            Run(1.5f);
            Assert.Empty(Object.FindObjectsOfType<JALMEFEN.Skills.Laser>());
        }

        [Fact]
        public void EachClassWeaponCallsItsMastery()
        {
            var hero = TestWorld.Gameplay();
            var masteries = Masteries.Build();
            Masteries.Join(masteries);
            // Every mastery gets a 100 base chance, so the expected activations don't rest on a
            // roll.
            foreach (var mastery in masteries.Values) World.Set(mastery, "baseChanceToActivate", 100f);
            var heard = new List<string>();
            // Except is used below, so repeats and order of the activations don't matter.
            MessageDispatcher.AddListener("MasteryActivated", m => heard.Add((string)m.Data));
            Mobs((1.5f, 0f), (-1.5f, 0f), (0f, 1.5f), (0f, -1.5f), (2.5f, 1f), (-2.5f, -1f));
            // The flask goes first, alone, so the mirror is charged before the class weapons that
            // spend it arrive.
            hero.TalentProxy.Give(TalentCatalogue.Get("flask"));
            Run(4f);
            Assert.True(hero.TalentProxy.HasTalent("alchemicalmirrorbuffviewer"));   // an Alchemist hit charges the mirror (the next masteries spend it)
            foreach (var id in new[] { "axe", "bloodring", "froststaff", "judgement", "soulburst" }) hero.TalentProxy.Give(TalentCatalogue.Get(id));
            Run(4f);
            hero.TalentProxy.Give(TalentCatalogue.Get("raiseskeleton"));   // a summon while a Necromancer weapon is held
            Run(1f);

            Assert.Empty(new[] { Bleeding.ID, CrimsonRite.ID, "BeaconOfLight", FrostfireBurn.ID, "Necromancy" }.Except(heard));
        }

        [Fact]
        public void PactDrawsOneOfTheRunsCurses()
        {
            var hero = TestWorld.Gameplay();
            hero.TalentProxy.Give(TalentCatalogue.Get("pact"));

            // Pact adds exactly one curse.
            var curse = Assert.Single(AffixHandler.Instance.currentCurses);
            // The run's curse level reads one above the drawn curse's level.
            Assert.Equal(curse.curseLevel + 1, AffixHandler.Instance.currentCurseLevel);
            if (curse.curse != null) Assert.Equal(80f, hero.Health.Attribute.Max);   // frailty: -20 % of the hero's health
        }

        [Fact]
        public void ThornsDivineTiesAndBrothersInBloodActInTheRun()
        {
            var hero = TestWorld.Gameplay();
            Companions.Loyalties();
            var bloodmancer = Object.Instantiate(((Component)LoyaltySystem.Instance.Loyalties.Single(l => l.type == TalentSubtype.Bloodmancer).NpcPrefab).gameObject).GetComponent<Ally>();
            ScarletSummonManager.Instance.AddSummon(bloodmancer);   // the Bloodmancer's mission done: it joins
            // 50 less 20 leaves 30.
            bloodmancer.health.RemoveHealth(20f);   // 30 of its 50
            var mob = Mobs((3f, 0f))[0];
            foreach (var id in new[] { "thorns", "divineties", "brothersinblood" }) hero.TalentProxy.Give(TalentCatalogue.Get(id));
            // One short step lets the three new talents take hold before the first hit.
            Run(0.1f);

            var claws = TestWorld.Weapon(mob, 20f);
            claws.Hit(hero);
            // 30 + 20 / 4 = 35.
            Assert.Equal(35f, bloodmancer.health.Attribute.Current);   // divine ties heals it by a quarter of the hit
            Run(0.1f);
            claws.Hit(hero);   // thorns' loyalty brought the Faith its Templar core needs
            TestWorld.Weapon(hero.TalentProxy, 10f, "axe").Hit(mob);

            Assert.Contains("templarcore", Tally.Keys);
            Assert.Contains("brothersinblood", Tally.Keys);
            // Below 35, as the brothers' hits took more than the second claw's heal gave back.
            Assert.True(bloodmancer.health.Attribute.Current < 35f);   // the brothers' hits drain it   // healed by divine ties, drained by the brothers
        }
    }
}
