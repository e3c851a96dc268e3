using System.Collections.Generic;
using System.Linq;
using AlmeTro.Talents;
using TalvoNo;
using TALSAREL;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // loyalty missions, allies, familiars, enemies, spawning, AI, World Eater, map, day and night, minimap.
    public class WorldTests : WorldTest
    {
        static Enemy Spawn(Enemy prefab, float x, float y = 0f) => Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity);

        // from 17:58 the clock reaches 18:00: night starts (message, "night" event, day/night objects swap, the
        // HUD's dial shows the moon).
        [Fact]
        public void ClockTurnsToNightAtItsNightHour()
        {
            var errors = TestWorld.Errors();
            var clock = World.Clock(17, 58);
            var (sun, moon) = WorldMap.DayAndNight();
            var dial = WorldMap.ClockUi();
            var heard = TestWorld.Listen("OnDayStart", "OnNightStart");

            PlayerLoop.Run(1f, 0.1f);
            Assert.True(clock.IsDay);
            PlayerLoop.Run(3f, 0.1f);
            Assert.Equal((18, true), (clock.currentHour.Hours, clock.IsNight));
            Assert.Equal(new[] { "OnDayStart", "OnNightStart" }, heard);
            Assert.Equal("night", EventManager.Instance.currentEvent);
            Assert.Equal((false, true), (sun.gameObject.activeSelf, moon.gameObject.activeSelf));
            Assert.Same(dial.moon, dial.timer.sprite);
            TestWorld.None(errors);
        }

        // AI.Start -> AIData.Init puts a ChargerInstance on the mob: near the hero it stops chasing, winds up and charges.
        [Fact]
        public void ChargerChargesAtTheHeroInRange()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay();
            var mob = Spawn(Mobs.Charger(d => { d.startDelay = 0.2f; d.preChargeDuration = 0.2f; d.chargeDuration = 0.5f; }), 5f);
            var animator = mob.GetComponentInChildren<Animator>();

            PlayerLoop.Run(0.3f, 0.02f);
            Assert.False(mob.Follower.enabled);                                // the charge took over from the chase
            PlayerLoop.Run(0.2f, 0.02f);
            Assert.True(animator.GetBool("Cast"));
            Assert.True(mob.GetComponent<Rigidbody2D>().velocity.x < -3f);     // at the hero, at 2x speed
            PlayerLoop.Run(1f, 0.02f);
            Assert.InRange(mob.transform.position.x, -1f, 3.5f);
            Assert.Equal(Vector2.zero, mob.GetComponent<Rigidbody2D>().velocity);
            Assert.False(animator.GetBool("Cast"));
            TestWorld.None(errors);
        }

        // the summoner keeps to its limit; the thief takes its share of the gold and runs off; the tentacle
        // (no knockback) strikes only near the hero.
        [Fact]
        public void SummonerThiefAndTentacleFollowTheirRules()
        {
            TestWorld.Gameplay();
            AlmeTro.GameManager.Instance.gold = 200f;
            var summoner = Spawn(Mobs.Summoner(d => { d.summonLimit = 2; d.summoningCooldown = 1f; }), 30f);
            var thief = Spawn(Mobs.Thief(d => { d.stealingPercentage = 10f; d.maxDuration = 1f; }), -3f);
            var tentacle = Mobs.Tentacle(d => { d.useSmartSpawn = false; d.attackingRange = 4f; d.startDelay = 0.2f; d.attackDuration = 0.5f; });
            var near = Spawn(tentacle, 0f, 2f).GetComponent<AI>();
            var far = Spawn(tentacle, 0f, 20f).GetComponent<AI>();

            PlayerLoop.Run(0.4f, 0.02f);
            Assert.InRange(summoner.transform.position.magnitude, 2.4f, 5.1f);   // it appears near the hero
            Assert.Equal(180f, AlmeTro.GameManager.Instance.gold);
            Assert.True(thief.transform.position.x < -3.5f);                   // away from the hero
            Assert.Equal((true, false, true), (near.hitCollider.enabled, far.hitCollider.enabled, near.knockback.blockKnockback));
            PlayerLoop.Run(0.5f, 0.02f);
            Assert.False(near.hitCollider.enabled);

            PlayerLoop.Run(5f, 0.05f);
            var imps = summoner.GetComponent<TALSAREL.Instances.SummonInstance>().summons;
            Assert.Equal(2, imps.Count);
            Object.Destroy(imps[0]);
            PlayerLoop.Run(3f, 0.05f);
            Assert.Equal(2, Object.FindObjectsOfType<Enemy>().Count(g => g.name.StartsWith("Imp")));
        }

        // on the bridge the spawner calls Vorgron after its delay, far below the hero: it screams, shows its
        // bar and rises from below the hero.
        [Fact]
        public void VorgronRisesFromBelowTheHero()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay(map: "scarletbridge");
            World.Missions();
            var spawner = World.Spawner(0);
            Mobs.Build(spawner);
            WorldMap.Bridge(spawner);
            spawner.vorgronDelay = 0f;
            var bar = ((GameObject)World.Get(VoraxHealthBar.Instance, "obj"));

            PlayerLoop.Run(0.1f, 0.05f);
            TestWorld.None(errors);
            var vorgron = spawner.bridgeMission.vorgron;
            Assert.Equal(-200f, vorgron.transform.position.y, 0);
            PlayerLoop.Run(3.4f, 0.05f);
            Assert.False(bar.activeSelf);
            PlayerLoop.Run(0.7f, 0.05f);
            Assert.True(bar.activeSelf);
            Assert.InRange(vorgron.transform.position.y, -20.5f, -18f);        // 5 below its start distance
            PlayerLoop.Run(3f, 0.05f);
            Assert.InRange(vorgron.transform.position.y, -18.5f, -5f);
            TestWorld.None(errors);
        }

        // on the tower the spawner brings Vorax above the hero, petrified, with its mission; brought below 60 %
        // of its health it wakes: the mission is done, the spawner stops, the boss fight starts, its bar shows, and it leaps.
        [Fact]
        public void VoraxWakesFromStoneIntoTheBossFight()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay(map: "gartarel1");
            var missions = World.Missions();
            var spawner = World.Spawner(0);
            Mobs.Build(spawner);
            var bar = (GameObject)World.Get(VoraxHealthBar.Instance, "obj");

            PlayerLoop.Run(2.5f, 0.05f);
            var vorax = Object.FindObjectsOfType<Enemy>().Single(e => e.name.StartsWith("Vorax"));
            Assert.Equal(new Vector3(0f, 10f), vorax.transform.position);
            Assert.Contains("Vorax, The Immortal", ((TMPro.TextMeshProUGUI)World.Get(missions, "missionText")).text);
            vorax.Health.Remove(vorax.Health.Attribute.Max * 0.5f);
            PlayerLoop.Run(0.1f, 0.05f);
            Assert.Equal((1, true, false, false), (missions.count, AlmeTro.GameManager.Instance.bossFightIsHappening, spawner.enabled, bar.activeSelf));
            PlayerLoop.Run(8f, 0.05f);                                          // it shakes 4 s, wakes in 3
            Assert.True(bar.activeSelf);
            Assert.Equal("Vorax, The Immortal", ((TMPro.TextMeshProUGUI)World.Get(VoraxHealthBar.Instance, "tmp")).text);
            PlayerLoop.Run(1.5f, 0.05f);
            Assert.True(vorax.transform.Find("Shadow").GetComponent<SpriteRenderer>().enabled);   // on air
            TestWorld.None(errors);
        }

        // the world events keep their corruption gates: the arena trap rings the hero with walls at its second; the
        // stampede (5-10) and the wall of mobs (7-10) arm and the blood rain (over 8) falls only at their corruption levels.
        [Theory]
        [InlineData(1)]
        [InlineData(9)]
        public void WorldEventsKeepTheirCorruptionGates(int corruption)
        {
            var errors = TestWorld.Errors();
            var hero = TestWorld.Gameplay(corruption: corruption);
            World.Spawner(0);
            WorldEvents.Build();
            PlayerLoop.Step(0.02f);
            Assert.Equal(corruption > 4, Object.FindObjectOfType<RunningEvent>().IsInvoking("StartTimerOnTimerEnd"));
            Assert.Equal(corruption > 6, Object.FindObjectOfType<WallEvent>().IsInvoking("StartTimerOnTimerEnd"));

            World.Set(ArenaEvent.Instance, "_chance", 1);
            AlmeTro.GameManager.Instance.bossFightIsHappening = true;                   // the trap holds off while a boss fights...
            PlayerLoop.Run(3f, 0.05f);
            Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "ArenaWall");
            AlmeTro.GameManager.Instance.bossFightIsHappening = false;                  // ...and comes after
            PlayerLoop.Run(1f, 0.05f);
            var walls = Object.FindObjectsOfType<Transform>().Where(t => t.name == "ArenaWall").ToList();
            Assert.Equal(12, walls.Count);
            Assert.All(walls, w => Assert.Equal(8f, Vector2.Distance(w.position, hero.transform.position), 2));
            PlayerLoop.Run(60f, 0.1f);                                          // the blood rain comes after a minute
            Assert.Equal(corruption > 8, BloodRainEvent.Instance.IsBloodRainHappening);
            Assert.Equal(corruption > 8 ? 279f : 300f, hero.Stats.GetFloatStat("MoveSpeed").Current, 1);
            TestWorld.None(errors);
        }

        // a mob scales with the corruption level, chases the hero and, killed with no spawner, is removed.
        [Fact]
        public void MobScalesWithCorruptionChasesAndDiesAway()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay();
            ScarletScale.Instance.Common.hpScale = new AnimationCurve(new Keyframe(1, 0), new Keyframe(5, 100));
            ScarletScale.Instance.Common.damageScale = new AnimationCurve(new Keyframe(0, 10), new Keyframe(11, 10));
            ScarletScale.Instance.SetCorruptionLevel(3);
            var mob = Spawn(Mobs.Mob("Ghoul", hp: 100f, damage: 6f), 8f);

            PlayerLoop.Run(2f, 0.02f);
            Assert.Equal((150f, 150f), (mob.Health.Attribute.Max, mob.Health.Attribute.Current));
            Assert.Equal(10f, mob.Stats.GetFloatStat("PhysicalPower").Current);
            Assert.InRange(mob.transform.position.x, 0.5f, 7.5f);              // closing in
            Assert.False(mob.Follower.IsFacingRight);
            mob.Health.Kill();
            PlayerLoop.Step(0.02f);
            Assert.True(mob == null);
            TestWorld.None(errors);
        }

        // the spawner keeps its flow's mobs around the hero up to the desired amount, reusing its pool.
        [Fact]
        public void SpawnerKeepsTheFlowsMobsAroundTheHero()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay();
            var spawner = World.Spawner(desired: 3);
            Enemy[] Mobs() => Object.FindObjectsOfType<Enemy>();

            PlayerLoop.Run(0.5f, 0.02f);
            Assert.Equal(3, Mobs().Length);
            Assert.All(Mobs(), m => Assert.Same(spawner, m.spawnManager));
            Assert.All(Mobs(), m => Assert.InRange(m.transform.position.magnitude, 9f, 12.5f));
            var first = Mobs()[0];
            first.Health.Kill();
            Assert.False(first.gameObject.activeSelf);                         // back in the pool
            PlayerLoop.Run(0.5f, 0.02f);
            Assert.Equal(3, Mobs().Length);
            Assert.Equal(4, Object.FindObjectsOfType<Enemy>(true).Length);      // the pool's 4, reused
            TestWorld.None(errors);
        }

        // the last boss dies: "game-win", its achievements, flawless-win unlocks, next corruption level and map
        // saved, the results screen on its way.
        [Fact]
        public void KillingTheLastBossWinsTheRun()
        {
            var errors = TestWorld.Errors();
            var hero = TestWorld.Gameplay(corruption: 3);
            var prefab = World.MobPrefab("Lord", LootTier.Boss);
            ConsoleTargets.Win(prefab, "unlock-boss");
            var heard = TestWorld.Listen("game-win", "unlock-boss", "unlock-samba-dancer", "unlock-dance-teacher", "unlock-allure");
            var boss = Spawn(prefab, 5f);
            PlayerLoop.Run(0.2f, 0.02f);

            boss.Health.Kill();
            Assert.Equal(new[] { "game-win", "unlock-samba-dancer", "unlock-dance-teacher", "unlock-boss" }, heard);
            Assert.Equal(4, ScarletSave.Instance.GetMapById("nightpine").unlockedCorruptionLevel);
            Assert.True(ScarletSave.Instance.GetMapById("plaguelands").unlocked);
            Assert.True(hero.ScarletController.IsInvoking("LoadGameOverScreen"));
            TestWorld.None(errors);
        }

        // the World Eater eats the mobs its sensor finds (not those it ignores), heals and grows.
        [Fact]
        public void WorldEaterEatsMobsAndGrows()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay(heroAt: new Vector2(50f, 0f));
            var eater = Spawn(World.WorldEater("WorldEater", "Tentacle"), 0f).GetComponent<DevourerManager>();
            var food = new[] { Spawn(World.MobPrefab("Ghoul"), 1f), Spawn(World.MobPrefab("Ghoul"), -1f, 1f) };
            var tentacle = Spawn(World.MobPrefab("Tentacle"), 0f, -1f);
            eater.GetComponent<AlmeTro.RPG.Health>().Remove(500f);

            PlayerLoop.Run(0.5f, 0.02f);
            Assert.All(food, f => Assert.True(f == null));                       // eaten
            Assert.True(tentacle.gameObject.activeSelf);
            Assert.Equal(1000f, eater.health.Attribute.Current);
            Assert.Equal(DevourerManager.EvolutionStage.Medium, eater.currentEvolutionStage);
            Assert.Equal((true, false), (eater.MediumContainer.activeSelf, eater.SmallContainer.activeSelf));
            TestWorld.None(errors);
        }

        // StartWE in the start's gameplay scene: the fight's music starts with it; out of the arena the hero takes
        // its tick, in it the minions' claws (thorns strikes back at them; his hits bring them down) and the tentacles' strikes.
        [Fact]
        public void WorldEaterArenaTentaclesAndMinionsHurtTheHero()
        {
            var errors = TestWorld.Errors();
            TestWorld.Heroes();
            PlayerLoop.Run(1f, 0.02f);
            var game = AlmeTro.GameManager.Instance;
            var hero = AlmeTro.RPG.Hero.Instance;
            Assert.False(game.worldEaterIntroMusic.isPlaying || game.worldEaterLoopMusic.isPlaying);
            Assert.True(DebuggingEssentials.RuntimeConsole.ExecuteCommand("StartWE"));
            PlayerLoop.Run(6f, 0.02f);                                          // past its 5 s of immunity
            Assert.True(game.worldEaterLoopMusic.isPlaying);
            float Hurt(Vector3 at, float seconds)
            {
                var hp = hero.Health.Attribute.Current;
                hero.transform.position = at;
                PlayerLoop.Run(seconds, 0.02f);
                return hp - hero.Health.Attribute.Current;
            }
            Assert.Equal(0f, Hurt(game.devourer.playerSpawnPoint.position, 1f));
            Assert.True(Hurt(game.devourer.transform.position + new Vector3(30f, 0f), 1.1f) >= 20f);   // out of the arena
            hero.Health.Add(1000f);
            Assert.Equal(0f, Hurt(game.devourer.playerSpawnPoint.position, 5f));   // its first minions come
            Assert.True(DebuggingEssentials.RuntimeConsole.ExecuteCommand("AddTalent thorns"));
            var minion = Object.FindObjectOfType<WorldEaterMinion>();
            Assert.True(Hurt(minion.transform.position, 0.5f) > 0f);
            Assert.True(minion.Hp() < 30f);
            TestWorld.Weapon(hero.TalentProxy, 100f).Hit(minion);
            PlayerLoop.Step(0.02f);
            Assert.True(minion == null);                                        // fallen and gone
            var tentacle = Object.FindObjectsOfType<Enemy>().First(e => e.name == "Tentacle(Clone)");
            Assert.True(Hurt(tentacle.transform.position + new Vector3(0.5f, 0f), 3f) > 0f);
            TestWorld.None(errors);
        }

        // a summon talent brings an ally: it joins the summons, the hero's proxy and the ally list, follows the hero,
        // goes for the closest enemy and fights it with its weapon (the damage tally, the results', counts the hero's weapons
        // only); at the cap the oldest ally dies for the new one.
        [Fact]
        public void SummonedAllyJoinsFollowsAndFightsUpToTheCap()
        {
            var errors = TestWorld.Errors();
            var hero = TestWorld.Gameplay();
            var summons = ScarletSummonManager.Instance;
            summons.MaxSize(AllyType.Summon).SetBase(1f);
            var list = Companions.AllyList();
            var skeleton = World.AllyPrefab("skeletonAlly").gameObject;
            GameObject Summon(string id) => Talents.Prefab(id).AddAction<Game.Scripts.Talents.Actions.ScarletSummonAction>(a => { a.allyToSummon = skeleton; a.lowerTorus = 2; a.higherTorus = 3; }).transform.parent.gameObject;
            PlayerLoop.Step(0.02f);

            hero.TalentProxy.AddTalent(Summon("raise-skeleton"));
            PlayerLoop.Step(0.02f);
            var ally = Assert.Single(summons.allies);
            Assert.Contains(ally.GetComponent<TalvoNo.TalentProxy>(), hero.TalentProxy.children);
            Assert.Equal("skeletonAlly", Assert.Single(list.GetComponentsInChildren<TMPro.TextMeshProUGUI>()).text);

            hero.transform.position = new Vector3(25f, 0f);
            var from = ally.transform.position.x;
            PlayerLoop.Run(2f, 0.02f);
            Assert.InRange(ally.transform.position.x - from, 7f, 9f);           // after the hero at 4 u/s
            hero.transform.position = ally.transform.position + new Vector3(4f, 0f);
            var mob = Spawn(World.MobPrefab("Ghoul"), ally.transform.position.x, ally.transform.position.y + 6f);
            (mob.gameObject.layer, mob.tag) = (LayerMask.NameToLayer("Enemy"), "Enemy");
            mob.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("enemy");
            PlayerLoop.Run(1.2f, 0.02f);                                        // the hero's enemy sensor pulses each second
            Assert.Same(mob.transform, ally.follower.target);
            PlayerLoop.Run(2f, 0.02f);                                          // it comes within reach and its claw strikes
            Assert.True(mob.Health.Attribute.Current < 100f);
            Assert.False(ScarletTracker.Instance.damageByWeapon.ContainsKey("skeletonAlly-claw"));

            hero.TalentProxy.AddTalent(Summon("raise-skeleton-2"));
            Assert.Single(summons.allies);
            Assert.Same(ally.gameObject, summons.lastRemovedAlly);
            TestWorld.None(errors);
        }

        // a Templar weapon activates the Templar loyalty; its mission NPC comes; reached, it calls its demons; when
        // they are dead the mission is done and the Templar joins.
        [Fact]
        public void TemplarWeaponBringsTheTemplarMission()
        {
            var errors = TestWorld.Errors();
            var hero = TestWorld.Gameplay();
            var missions = World.Missions();
            WorldMap.Minimap();
            var loyalties = Companions.Loyalties();
            loyalties.Loyalties[0].NpcPrefab = Companions.TemplarMission(demons: 2, npcAt: 8f);
            World.Set(loyalties, "minimumNpcDelay", 0.01f); World.Set(loyalties, "maximumNpcDelay", 0.01f);   // minutes
            var heard = TestWorld.Listen("unlock-templar-mission");
            var sword = Companions.Weapon("holy-sword", TalvoNo.TalentSubtype.Templar);
            PlayerLoop.Run(0.04f, 0.02f);   // LoyaltySystem's Start waits a frame for the hero

            hero.TalentProxy.AddTalent(sword.gameObject);
            Assert.True(loyalties.CheckLoyalty(TalvoNo.TalentSubtype.Templar));
            PlayerLoop.Run(1f, 0.02f);
            var npc = Object.FindObjectOfType<Game.Scripts.The_GartaRel.UI.Menu.TemplarMission>();
            Assert.InRange(Vector2.Distance(npc.transform.position, hero.transform.position), 7.9f, 9.1f);
            hero.transform.position = npc.transform.position + new Vector3(2f, 0f);
            PlayerLoop.Run(1f, 0.02f);
            var demons = Object.FindObjectsOfType<Enemy>().Where(e => e.name.StartsWith("Demon")).ToArray();
            Assert.Equal(2, demons.Length);
            Assert.Contains("Templar's Trial", ((TMPro.TextMeshProUGUI)World.Get(missions, "missionText")).text);

            foreach (var d in demons) d.Health.Kill();
            PlayerLoop.Run(0.1f, 0.02f);
            Assert.Equal(new[] { "unlock-templar-mission" }, heard);
            Assert.Equal(1, missions.count);
            Assert.Contains(npc.GetComponent<Ally>(), ScarletSummonManager.Instance.allies);
            TestWorld.None(errors);
        }

        // in the start's gameplay scene every loyalty calls its mission NPC. The Vampire's: reached, it marks the
        // enemies near it; those slain by it drop blood potions it drinks, twelve end the mission and it joins. The
        // Blacksmith's: reached, it puts its path sensors away and walks to the first of its three ores. The Elementalist's
        // ice, struck by the hero's poisoning weapon, breaks and goes with its sprite. The Paladin's, Priest's, Engineer's
        // and Alchemist's start as theirs.
        [Fact]
        public void EveryLoyaltyCallsItsNpcAndTheVampireAndBlacksmithMissionsRun()
        {
            var errors = TestWorld.Errors();
            TestWorld.Heroes();
            PlayerLoop.Run(0.5f, 0.02f);
            var hero = AlmeTro.RPG.Hero.Instance;
            var loyalties = GartaRel.Talents.LoyaltySystem.Instance.Loyalties;
            Assert.Equal(9, loyalties.Count);
            Assert.All(loyalties, l => Assert.NotNull(l.NpcPrefab));
            T Come<T>() where T : GartaRel.Allies.Mission.AllyMission   // as LoyaltySystem calls it; the hero reaches it
            {
                var npc = Object.Instantiate(loyalties.Select(l => l.NpcPrefab).OfType<T>().Single());
                PlayerLoop.Step(0.02f);
                hero.transform.position = npc.transform.position + new Vector3(2f, 0f);
                PlayerLoop.Run(0.5f, 0.02f);
                return npc;
            }

            var vampire = Come<GartaRel.Allies.Mission.VampireMission>();
            var ghoul = ScarletSpawner.Instance.nightpineFlows[0].mobConfig[0].mobPrefab.GetComponent<Enemy>();
            var prey = Enumerable.Range(0, 12).Select(i => Spawn(ghoul, vampire.transform.position.x + 5f, vampire.transform.position.y + i * 0.5f)).ToList();
            PlayerLoop.Run(0.5f, 0.02f);
            Assert.All(prey, p => Assert.True(p.GetComponent<TalentProxy>().HasTalent("blood-mark")));
            foreach (var p in prey) p.Health.ManualCallOnDamage(9999f, null, AlmeTro.GameManager.Instance.devourer.hitbox);   // slain by a bite
            PlayerLoop.Run(3f, 0.02f);
            Assert.Equal(1, GartaRel.Allies.Mission.MissionManager.Instance.count);
            Assert.Contains(vampire.GetComponent<Ally>(), ScarletSummonManager.Instance.allies);

            var smith = Come<GartaRel.Allies.Mission.BlacksmithMission>();
            Assert.False(smith.GetComponent<GartaRel.Allies.AllyFollower>().sensorContainer.activeSelf);
            Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Ore(Clone)"));
            var ice = (AlmeTro.RPG.Health)World.Get(Come<GartaRel.Allies.Mission.ElementalistMission>(), "freezeMob");
            hero.TalentProxy.Give(TalentCatalogue.Get("venom"));   // its hits gift their poison to the creature struck
            TestWorld.Weapon(hero.TalentProxy, 250f).Hit(ice);
            PlayerLoop.Run(2.5f, 0.02f);
            Assert.True(ice == null);
            Assert.Equal(2, GartaRel.Allies.Mission.MissionManager.Instance.count);
            foreach (var npc in new GartaRel.Allies.Mission.AllyMission[] { Come<GartaRel.Allies.Mission.PaladinMission>(), Come<GartaRel.Allies.Mission.PriestMission>(),
                         Come<GartaRel.Allies.Mission.EngineerMission>(), Come<GartaRel.Allies.Mission.AlchemistMission>() })
                Assert.True((bool)World.Get(npc, "Started"), npc.name);   // the NPCs the world lacked: each mission starts
            Object.FindObjectOfType<GartaRel.Allies.Mission.EngineerMission>().GetComponent<Ally>().health.Kill();   // failed: its bar goes
            PlayerLoop.Run(0.1f, 0.02f);
            Assert.DoesNotContain(Object.FindObjectsOfType<JALMEFEN.UI.PXJuicyBar>(), b => b.name == "FixBar(Clone)");
            TestWorld.None(errors);
        }

        // the familiar picked on the menu comes at the stage of its saved XP, gives the hero its stage's skill and
        // kit, follows the hero and casts at its target; the run's XP is added and saved at the end.
        [Fact]
        public void ChosenFamiliarFollowsAtItsStageAndGainsXp()
        {
            var errors = TestWorld.Errors();
            var hero = TestWorld.Gameplay(menus: () =>
            {
                Shops.Familiars().Select("wisp");
                ScarletSave.Instance.SaveFamiliarState(new GartaRel.Familiars.FamiliarState { id = "wisp", currentXp = 150 }, "wisp");
            });

            var familiar = Object.FindObjectOfType<SummonFollower>();
            Assert.StartsWith("GreatWisp", familiar.name);                     // stage 2 at 150 XP
            Assert.Contains(familiar, ScarletSummonManager.Instance.followers);
            PlayerLoop.Run(1.5f, 0.02f);
            Assert.True(hero.TalentProxy.HasTalent("GreatWisp-bolt") && hero.TalentProxy.HasTalent("GreatWisp-blessing"));
            hero.transform.position = new Vector3(30f, 0f);
            var ghoul = Spawn(World.MobPrefab("Ghoul"), 35f);
            (ghoul.gameObject.layer, ghoul.tag) = (LayerMask.NameToLayer("Enemy"), "Enemy");
            PlayerLoop.Run(3f, 0.02f);
            Assert.InRange(Vector2.Distance(familiar.transform.position, hero.transform.position), 0f, 7f);
            Assert.Contains(Object.FindObjectsOfType<JALMEFEN.Skills.Projectile>(), p => p.name == "WispBolt");   // cast at the hero's target

            Object.FindObjectOfType<LevelManager>().SendXP(40);
            AlmeTro.GameManager.Instance.SaveStuff();
            Assert.Equal(190, ScarletSave.Instance.familiarsState["wisp"].currentXp);
            TestWorld.None(errors);
        }

        // the map streams 3x3 chunks around the hero, each dressing itself (a shrine on its spot, a tree shown only
        // near the hero, the map's one vendor on a vendor spot); as the hero walks on, far chunks go back to the pool with
        // their shrines and new ones come.
        [Fact]
        public void MapStreamsChunksAroundTheHero()
        {
            var errors = TestWorld.Errors();
            var hero = TestWorld.Gameplay();
            WorldMap.Map();
            List<Chunk> Chunks() => Object.FindObjectsOfType<Chunk>().ToList();
            int Shrines() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "Shrine");

            PlayerLoop.Run(0.2f, 0.02f);
            Assert.Equal((9, 9), (Chunks().Count, Shrines()));
            Assert.Equal(new Vector3(72f, 59.97f), Chunks().Select(c => c.transform.position).OrderBy(p => p.x + p.y).Last());   // cell (1,1) + offset
            var trees = Chunks().SelectMany(c => c.randoms).ToList();
            Assert.Equal(9, trees.Count);
            Assert.All(trees, t => Assert.Equal(Vector2.Distance(t.transform.position, hero.transform.position) < 30f, t.gameObject.activeSelf));
            Assert.True(VendorManager.Instance.HasVendor);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Vendor");

            hero.transform.position = new Vector3(4 * 24f + 1f, 1f);
            PlayerLoop.Run(0.2f, 0.02f);
            Assert.Equal((9, 9), (Chunks().Count, Shrines()));
            Assert.All(Chunks(), c => Assert.InRange(c.transform.position.x, 3 * 24f, 7 * 24f));
            TestWorld.None(errors);
        }

        // the minimap keeps the world's spots (the vendor the map placed; switched off, it drops out), opens after
        // its delay and toggles on ToggleMap; an off-screen pointer points the way to its target and goes with it.
        [Fact]
        public void MinimapSpotsAndPointersFollowTheWorld()
        {
            var errors = TestWorld.Errors();
            TestWorld.Gameplay();
            var map = WorldMap.Minimap();
            var heard = TestWorld.Listen("MiniMapInit", "MiniMapToggle");
            WorldMap.Map();
            var pointers = World.Pointers();
            PlayerLoop.Run(0.1f, 0.02f);
            var vendor = ((GameObject)World.Get(VendorManager.Instance, "_vendor")).GetComponent<GartaRel.Minimap.MiniMapSpot>();
            var arrow = pointers.AddFollow(null, null, vendor.transform, null).GetComponent<JALMEFEN.Utility.PXObjectViewer>();
            PlayerLoop.Run(2.2f, 0.02f);
            Assert.Equal(new[] { vendor }, map.GetSpots());
            var towards = ((RectTransform)arrow.transform).anchoredPosition;
            Assert.Equal(175f, towards.magnitude, 3);                           // at the pointer radius
            Assert.True(Vector2.Angle(towards, vendor.transform.position) < 1f);  // the way to the vendor
            Assert.True(arrow.cursor.enabled);

            JALMEFEN.Input.PXInputManager.Input.Player.ToggleMap.Perform();
            Assert.False(map.visible);
            vendor.enabled = false;
            PlayerLoop.Run(0.6f, 0.02f);
            Assert.Empty(map.GetSpots());
            vendor.gameObject.SetActive(false);
            PlayerLoop.Step(0.02f);
            Assert.True(arrow == null);                                         // its target is gone
            Assert.Equal(new[] { "MiniMapInit", "MiniMapToggle" }, heard);
            TestWorld.None(errors);
        }
    }
}
