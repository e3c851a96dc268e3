// run session, console, hero, hero controller, XP and levels, pickups and currency, enemy
// loot, offers, level-up and chests: the run's scene from RunScene, started the way the game starts it.
using System.Collections.Generic;
using System.Linq;
using AlmeTro;
using AlmeTro.RPG;
using AlmeTro.Talents;
using com.ootii.Messages;
using DebuggingEssentials;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using JALMEFEN.Stats;
using JALMEFEN.UI;
using Lean.Pool;
using TalvoNo;
using UnityEngine;
using Xunit;
using World = GartaRel.Example.World;
using static GartaRel.Example.RunScene;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public class RunTests : WorldTest
    {
        /// <summary>
        /// Errors logged during the test land in this list; each test that ends with TestWorld.None
        /// requires it to stay empty.
        /// </summary>
        readonly List<string> errors;
        public RunTests() => errors = TestWorld.Errors();

        /// <summary>
        /// Fixed 0.02 s steps, so one second of play is 50 updates.
        /// </summary>
        static void Run(float seconds) => PlayerLoop.Run(seconds, 0.02f);
        static UIController Current => UIManager.Instance.current;
        static PXSpacialOrientation.PlayerActions Input => PXInputManager.Input.Player;
        static TOSTalentProxy HeroProxy => (TOSTalentProxy)Hero.Instance.TalentProxy;
        static FloatStat Stat(string name) => Hero.Instance.Stats.GetFloatStat(name);

        // Awake spawns the picked hero; pools pre-warm; SaveStuff keeps the run once.
        [Fact]
        public void GameManagerSpawnsTheChosenHeroAndSaveStuffKeepsTheRun()
        {
            var mastery = Menus.Unlockable("weapon-mastery", "Weapon Mastery");
            mastery.givesGold = true; mastery.goldAmount = 50;
            var ninn = BuildHero();
            // With start false the scene wakes, spawning the hero, but Start has not run yet.
            var game = TestWorld.Play(BuildHero("Vylat", Heroes.Vylat), scene: g => { g.ninn = ninn; g.unlockableDatabase.unlockables.Add(mastery); }, start: false);

            Assert.Equal("Vylat(Clone)", Hero.Instance.name);
            Assert.Same(game.spawnPoint, Hero.Instance.transform.parent);
            Run(3f);
            // The damage pool's pre-warm leaves two instances despawned and ready.
            Assert.Equal(2, Object.FindObjectsOfType<LeanGameObjectPool>().Single(p => p.Prefab == GameAssets.Instance.damagePrefabs[0]).Despawned);

            game.gold = 10.2f;
            game.SaveStuff();
            // A second save must not add the unlockable's gold again.
            game.SaveStuff();
            var save = ScarletSave.Instance;
            Assert.Equal(61, save.gold); // ceil(10.2) + the unlockable's 50, once
            Assert.Equal(1, save.unlockableState["weapon-mastery"].currentAmount);
            Assert.Equal(61, ES3.Load<int>("gold"));
            TestWorld.None(errors);
        }

        // timed, zero-length and open freezes; sfx anti-spam; hunter-point buys; the World Eater fight starts once.
        [Fact]
        public void FreezeSfxHunterPointsAndBossFight()
        {
            var game = TestWorld.Play();
            // The freeze ends after its 0.5 s even though the time scale stays at zero meanwhile,
            // so its length does not depend on scaled time.
            game.StartFreeze(0.5f);
            PlayerLoop.Step(0.1f);
            Assert.Equal(0f, Time.timeScale);
            PlayerLoop.Run(0.5f, 0.1f);
            Assert.Equal(1f, Time.timeScale);
            // A negative length leaves the freeze open, holding the given scale (here 0.25) until
            // StopFreeze, however long the run goes on.
            game.StartFreeze(-1, 0.25f);
            Run(2f);
            Assert.Equal(0.25f, Time.timeScale);
            game.StopFreeze();
            Assert.Equal(1f, Time.timeScale);
            game.StartFreeze(0f);   // the ultimate's cast freeze at its default length
            PlayerLoop.Step(0.1f);
            Assert.Equal(1f, Time.timeScale);

            game.SetHistory("hit", 0.2f);
            // A second entry for the same key does not lengthen the block: 0.3 s later the first
            // 0.2 s window has passed and the sound may play again.
            game.SetHistory("hit", 5f);
            Assert.False(game.CanPlayAudio("hit"));
            Run(0.3f);
            Assert.True(game.CanPlayAudio("hit"));

            game.hunterPoints = 3;
            // A price above the points held is refused and leaves them unchanged.
            game.BuyWithHunterPoints(5);
            Assert.Equal(3, game.hunterPoints);
            // Spending exactly what is held is allowed and leaves zero.
            game.BuyWithHunterPoints(3);
            Assert.Equal(0, game.hunterPoints);

            // The manager is disabled so only the calls below drive the fight; its health is wired
            // by hand.
            var eater = Scene<DevourerManager>("WorldEater", d => d.enabled = false, typeof(JALMEFEN.HitboxSystem.Hurtbox), typeof(Health));
            eater.health = eater.GetComponent<Health>();
            game.devourer = eater;
            // A one-second clip, so isPlaying can be checked.
            game.worldEaterIntroMusic.clip = AudioClip.Create("intro", 44100, 1, 44100, false);
            var started = new List<BossBattleMessage>();
            MessageDispatcher.AddListener("OnBossFightStart", m => started.Add((BossBattleMessage)m.Data));
            game.StartWorldEaterBossFighter();
            // A second start while the fight runs sends no second message.
            game.StartWorldEaterBossFighter();
            Assert.Same(eater.health, started.Single().health); // once
            Assert.True(game.bossFightIsHappening && game.worldEaterIntroMusic.isPlaying);
        }

        // typed lines run the commands on the start's own gameplay scene ("Heroes", as the menus load it): talents and
        // kits by id, XP, hunter points, the next wave, totems, the Dummy summon, the World Eater's fight, a chest; a wrong
        // id or argument is refused; below Admin only the Development ones run.
        [Fact]
        public void TypedCommandsRunWithinTheirAccessLevel()
        {
            TestWorld.Heroes(quiet: false);
            Run(0.08f);
            var game = GameManager.Instance;
            var spawner = ScarletSpawner.Instance;
            var fights = new List<BossBattleMessage>();
            MessageDispatcher.AddListener("OnBossFightStart", m => fights.Add((BossBattleMessage)m.Data));

            foreach (var line in new[] { "AddTalent vampirism", "UpTalent vampirism", "AddKit arsenal", "AddXP 7", "hunterpoints 4", "SkipWave",
                         "SpawnWaterTotem 1", "SpawnEarthTotem 2", "MockSummon", "StartWE" })
                Assert.True(RuntimeConsole.ExecuteCommand(line), line);
            // AddTalent followed by one UpTalent leaves level 1, so a newly added talent counts
            // from 0.
            Assert.Equal(1, HeroProxy.talents.Single(t => t.id == "vampirism").talentLevel);
            Assert.All(TalentCatalogue.Weapons, id => Assert.True(HeroProxy.HasTalent(id), id));
            Assert.Equal(7, ScarletLevel.Instance.currentXp);
            Assert.Equal(4, game.hunterPoints);
            // SkipWave moves the spawner to the next flow, index 1.
            Assert.Same(spawner.nightpineFlows[1], World.Get(spawner, "_currentSpawnFlow"));
            Assert.Equal(new[] { 1, 2 }, new[] { "WaterTotem(Clone)", "EarthTotem(Clone)" }.Select(n => Object.FindObjectsOfType<Transform>().Count(t => t.name == n)));
            Assert.Equal("Dummy", ScarletSummonManager.Instance.allies.Single().intlID);
            // The World Eater's fight starts only after time passes, not on the command itself.
            Run(1.5f);
            Assert.True(game.bossFightIsHappening && game.worldEaterIntroMusic.isPlaying);
            Assert.Same(game.devourer.health, fights.Single().health);
            Assert.Equal((Vector2)game.devourer.playerSpawnPoint.position, (Vector2)Hero.Instance.transform.position);
            Assert.NotNull(game.devourer.arenaSensor);
            Assert.True(RuntimeConsole.ExecuteCommand("SpawnChest 1"));
            Run(1f);
            Assert.Same(ChestUIController.Instance, Current);
            TestWorld.None(errors);

            foreach (var line in new[] { "AddTalent nosuchtalent", "AddKit nosuchkit", "SpawnChest two", "StartWE now" })
                Assert.False(RuntimeConsole.ExecuteCommand(line), line);
            Assert.Equal(2, errors.Count);   // the unknown ids' NullReferenceException, logged by the console
            var level = RuntimeConsole.accessLevel;
            try
            {
                RuntimeConsole.accessLevel = AccessLevel.Development;
                // Below Admin the hunter-point command is refused but AddXP still runs.
                Assert.False(RuntimeConsole.ExecuteCommand("hunterpoints 4"));
                Assert.True(RuntimeConsole.ExecuteCommand("AddXP 1"));
            }
            finally { RuntimeConsole.accessLevel = level; }
            Assert.Equal(4, game.hunterPoints);
            // 7 XP from the first batch plus the 1 from Development level.
            Assert.Equal(8, ScarletLevel.Instance.currentXp);
        }

        // Start applies kit, tier talents, ultimate, glyphs, runes, perks and deals; full HP; health bar.
        [Fact]
        public void HeroStartsWithItsKitProfileAndUltimate()
        {
            TestWorld.Play(BuildHero(starterKit: Kit("ninn-kit", Weapon("sword"))), start: false,
                scene: g => g.passiveDatabase.talents.Add(Talents.Prefab("sword-glyph", type: TalentType.Glyph).gameObject));
            ExportTalent.Instance.talents.Add(Talents.Prefab("vigor", type: TalentType.TalentTree));
            RuneDatabase.Instance.runes.Add(new RuneRecord { rune = Talents.Prefab("swiftness", type: TalentType.Rune) });
            World.Set(UI.SmugglerUIController.Instance, "statIncrease",
                new[] { new UI.StatDeal { stat = TOSRpg.ExistingStats.MoveSpeed, type = AttributeType.FlatPercentage, value = 5f } });
            var save = ScarletSave.Instance;
            save.offensiveTierSelection[0] = "vigor";
            save.selectedGlyphs["sword"] = "sword-glyph";
            save.runeSlots[0] = "swiftness";
            save.PerkStates[TOSRpg.ExistingStats.Armor] = new PerkState { Stats = TOSRpg.ExistingStats.Armor, amount = 2 };
            UI.PowerUp.PowerUpUIController.Armor = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(10f, 10f, 1f, 1f)); // left by the power-up menu
            save.deals[(int)TOSRpg.ExistingStats.MoveSpeed] = 2;
            TestWorld.Start();

            Assert.Equal(new[] { "sword", "vigor", "Ninn-ultimate", "sword-glyph", "swiftness" }, HeroProxy.talents.Select(t => t.id));
            // The armor curve has slope 1 from 0 to 10, so a perk amount of 2 evaluates to 2
            // armor.
            Assert.Equal(2f, Stat("Armor").Current, 3);
            // The 300 base MoveSpeed gains two deals of 5 % each, so 300 x 1.10 = 330.
            Assert.Equal(330f, Stat("MoveSpeed").Current, 3);
            Assert.Equal(Hero.Instance.Health.Attribute.Max, Hero.Instance.Health.Attribute.Current);
            Assert.Single(GameAssets.Instance.ingameCanvas.GetComponentsInChildren<AlmeTro.UI.MiniHealthBarManager>());
            TestWorld.None(errors);
        }

        // the purification rune cleanses heal-block (checked every 0.2 s), also after a long frame.
        [Fact]
        public void PurificationRuneCleansDebuffsAfterALongFrame()
        {
            var rune = Talents.Prefab("purificationrune", type: TalentType.Rune);
            rune.curve = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(25f, 2f));
            TestWorld.Play(start: false);
            ScarletSave.Instance.runeSlots[0] = "purificationrune";
            RuneDatabase.Instance.runes.Add(new RuneRecord { rune = rune });
            TestWorld.Start();
            // This step is longer than the 0.2 s check period, so the rune must keep checking
            // after a frame that skips past a whole period.
            PlayerLoop.Step(0.25f); // a hitch
            Run(1.2f);
            HeroProxy.AddTalent(Talents.Prefab("healblock").gameObject);
            Assert.True(HeroProxy.HasTalent("healblock"));
            // 0.3 s covers more than one 0.2 s check, so at least one cleanse has run.
            Run(0.3f);
            Assert.False(HeroProxy.HasTalent("healblock"));
        }

        // walk at MoveSpeed, camera behind; auto attack per cooldown; Dash (DashAction, OnDash) once per cooldown.
        [Fact]
        public void HeroWalksAttacksAndDashes()
        {
            var hero = BuildHero();
            var bolt = Skills.Bolt("ClawBolt");
            hero.GetComponent<ScarletSkillCaster>().basicAttackPrefab =
                Skills.Prefab("claw", Skills.Data<JALMEFEN.Skills.Data.ProjectileData>(d => { d.speed = 10f; d.duration = 1f; }), bolt).gameObject;
            var attacks = TestWorld.Listen("PlayerBasicAttack");
            var game = TestWorld.Play(hero);
            var dashes = 0;
            // Only the OnPublish hook is counted, so each dash adds exactly one.
            HeroProxy.AddListener(TriggerType.OnDash, p => dashes += p.hook == LifeCycleHook.OnPublish ? 1 : 0);

            Input.Move.SetValue(new Vector2(1f, 0f));
            Run(0.5f);
            Assert.True(Hero.Instance.ScarletController.IsFacingRight); // walking right faces right: weapons and the idle dash fire that way
            Run(0.5f);
            var walked = Hero.Instance.transform.position.x;
            Assert.InRange(walked, 4.5f, 5.5f); // MoveSpeed 300 = 5 u/s
            Assert.InRange(game.cameraRig.position.x, 1f, walked);
            Assert.Equal(2, attacks.Count); // at 0 s and 1 s
            Assert.NotEmpty(TestWorld.Spawned(bolt));

            Input.Dash.Press(); Input.Dash.Release();
            Run(0.3f);
            // 0.3 s after the first dash, still inside its cooldown, so OnDash stays at one.
            Input.Dash.Press(); Input.Dash.Release();
            Run(0.2f);
            Assert.Equal(1, dashes);
            Assert.InRange(Hero.Instance.transform.position.x - walked, 4.5f, 6.5f); // 0.3 s at 1.4 x 600 x dt, then walking
            TestWorld.None(errors);
        }

        // hits fill the ultimate meter (max 100); full, Ult spends it, immune until "ultimateCast" is out.
        [Fact]
        public void HitsFillTheUltimateMeterThatUltSpends()
        {
            var casts = TestWorld.Listen("ultimateCast");
            // Auto attack is off so only the hits below fill the meter.
            TestWorld.Play(settings: new SettingsData { autoAttack = 0 }, start: false);
            var enemy = TestWorld.Owner("Enemy");
            TestWorld.Start();
            var hero = Hero.Instance;
            TestWorld.Weapon(enemy, 1f, "claws").Hit(hero);
            TestWorld.Weapon(HeroProxy, 1f).Hit(enemy);
            // One hit taken and one hit dealt, 1 damage each, make 2.
            Assert.Equal(2f, hero.special);
            Input.Ult.Press();
            PlayerLoop.Step(0.02f);
            Assert.False(hero.ScarletController.CastingUlt); // not full
            hero.special = 150f;
            Input.Ult.Release();
            PlayerLoop.Step(0.02f);
            // The meter is clamped to its maximum of 100 within one step.
            Assert.Equal(100f, hero.special);

            Input.Ult.Press();
            PlayerLoop.Step(0.02f);
            Assert.True(hero.Hurtbox.intangible);
            Assert.Equal(0f, hero.special);
            Run(1.2f); // 0.3 s wind-up, 0.2 s at 0.1 speed, 0.5 s cast
            Assert.Single(casts);
            Assert.True(hero.Hurtbox.intangible);
            // Intangibility outlasts the "ultimateCast" message and ends only with the cast.
            Run(0.5f);
            Assert.False(hero.ScarletController.CastingUlt || hero.Hurtbox.intangible);
        }

        // 0.8 s after death the run is saved and the results open.
        [Fact]
        public void DeathSavesTheRunAndOpensTheResults()
        {
            var game = TestWorld.Play(start: false);
            var results = BuildResultsUi();
            var enemy = TestWorld.Owner("Enemy");
            TestWorld.Start();
            game.gold = 7f;

            TestWorld.Weapon(enemy, 1000f, "claws").Hit(Hero.Instance);
            // At 0.7 s after death the results are not open yet; by 1.0 s they are.
            Run(0.7f);
            Assert.Null(Current);
            Run(0.3f);
            Assert.Same(results, Current);
            // The 7 gold are saved whole.
            Assert.Equal(7, ScarletSave.Instance.gold);
            Assert.True(((GameObject)World.Get(results, "defeat")).activeSelf);
            TestWorld.None(errors);
        }

        // Vylat's kit holds vampiricleap: once ready (10 s) a dash leaps intangible, casting it; its hits drain 50 %; then it cools down.
        [Fact]
        public void VampiricLeapDashDrainsAndCoolsDown()
        {
            var vylat = BuildHero("Vylat", Heroes.Vylat, TestWorld.Kit("vylat-kit"));   // his kit as the start gives it
            TestWorld.Play(vylat, new SettingsData { autoAttack = 0 }, start: false);
            var enemy = TestWorld.Enemy(new Vector2(1f, 0f));
            enemy.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("enemy");   // a mob the hero's weapons hit
            TestWorld.Start();
            var hero = Hero.Instance;

            // The leap needs 10 s before it is ready.
            Run(10f);
            hero.Health.Remove(90f);
            Input.Dash.Press(); Input.Dash.Release();
            Assert.True(hero.Hurtbox.intangible);
            Run(0.5f);
            // The enemy starts at 500 HP.
            var dealt = 500f - enemy.Hp();
            Assert.True(dealt > 0f);
            // 90 of 100 HP removed leaves 10; half of the damage dealt comes back, give or take
            // half a point for rounding to whole points.
            Assert.InRange(hero.Health.Attribute.Current, 9.5f + dealt * 0.5f, 10.5f + dealt * 0.5f);   // whole points healed
            Run(1f);
            Assert.False(hero.Hurtbox.intangible);
            Input.Dash.Press(); Input.Dash.Release();
            // A dash inside the cooldown is a plain dash and does not leap intangible.
            Assert.False(hero.Hurtbox.intangible);
            TestWorld.None(errors);
        }

        // XP fills the bar; a level up grows the stats (TOSRpg), keeps the excess and opens the offers, frozen.
        [Fact]
        public void XpLevelsTheHeroUpAndOpensTheOffers()
        {
            TestWorld.Play(start: false);
            var bar = BuildXpBar();
            var offers = BuildLevelUpUi();
            TestWorld.Start();

            LevelManager.Instance.SendXP(5);
            Run(1f);
            // Half a bar after 5 XP means 10 XP are needed for the first level.
            Assert.Equal(0.5f, ((UnityEngine.UI.Image)World.Get(World.Get(bar, "juicyBar"), "mainProgressBar")).fillAmount, 2);
            LevelManager.Instance.SendXP(8);
            PlayerLoop.Step(0.02f);
            Assert.Equal(2, ScarletLevel.Instance.current);
            // 5 + 8 = 13 XP against the 10 needed leaves 3 carried into level 2.
            Assert.Equal(3, ScarletLevel.Instance.currentXp);
            Assert.Equal(110f, Hero.Instance.Health.Attribute.Max, 3);
            Assert.Equal(10.8f, Stat("PhysicalPower").Current, 3);

            // The offers open after a delay, with time frozen while they are shown.
            Run(1.3f);
            Assert.Same(offers, Current);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("goldbag", offers.talents[0].talent.id); // nothing else to offer
            TestWorld.None(errors);
        }

        // xpRate and corruption XP scale; excess of 1 kept; max level; manual mode waits for ManualLevelUP.
        [Fact]
        public void XpScalingExcessMaxLevelAndManualLevelUp()
        {
            TestWorld.Play(settings: new SettingsData { autoLevel = 0 }, start: false);
            // A constant 10 on the xp scale adds 10 % at every time.
            World.Set(ScarletScale.Instance, "xpScale", new AnimationCurve(new Keyframe(0f, 10f), new Keyframe(11f, 10f)));
            var offers = BuildLevelUpUi();
            var points = Scene<ManualLevelUPUIManager>("ManualLevelUp", m => Wire(m));
            TestWorld.Start();
            LevelManager.Instance.maxLevel = 2;
            LevelManager.Instance.xpRate.AddModifier(new AttributeModifier(50f, "ring", type: AttributeType.Percentage));

            LevelManager.Instance.SendXP(7); // 7 x 1.5 = 10, +10 % = 11
            Run(2f);
            Assert.Equal(2, ScarletLevel.Instance.current);
            // 11 XP against the 10 needed keeps an excess of 1.
            Assert.Equal(1, ScarletLevel.Instance.currentXp);
            LevelManager.Instance.SendXP(100);
            PlayerLoop.Step(0.02f);
            // At maxLevel, 100 more XP do not raise the level.
            Assert.Equal(2, ScarletLevel.Instance.current);

            // With autoLevel off, the level-up leaves a point to spend instead of opening the
            // offers.
            Assert.Null(Current);
            Assert.True(points.container.gameObject.activeSelf);
            Assert.Equal("1", points.text.text);
            Input.ManualLevelUP.Press();
            Run(0.6f);
            Assert.Same(offers, Current);
        }

        // orbs in Gathering range fly in: XP; gold by gold scale, Greed and corruption; "PickUpXP" twice each (its own feedback and the closing one).
        [Fact]
        public void GatheringPullsOrbsIntoXpAndGold()
        {
            var game = TestWorld.Play(start: false);
            // A constant 50 on the gold scale means +50 %.
            World.Set(ScarletScale.Instance, "goldScale", new AnimationCurve(new Keyframe(0f, 50f), new Keyframe(11f, 50f)));
            var pickups = TestWorld.Listen("PickUpXP");
            TestWorld.Start();
            // A flat 100 XP per level keeps the 15 collected below a level-up, so no offers
            // interrupt the pickup.
            LevelManager.Instance.xpCurve = new AnimationCurve(new Keyframe(1f, 100f), new Keyframe(50f, 100f));
            Stat("Greed").AddModifier(new AttributeModifier(20f, "ring"));
            var xp = LeanPool.Spawn(Orb(CurrencyType.XP), new Vector3(2f, 0f), Quaternion.identity);
            var gold = LeanPool.Spawn(Orb(CurrencyType.Gold), new Vector3(-2f, 1f), Quaternion.identity);

            Run(1f);
            Assert.Equal(15, ScarletLevel.Instance.currentXp); // 15 XP per orb in the first minute
            Assert.Equal((15 + 8 + 3) * 2f, game.gold); // +50 % gold scale, +20 % Greed, x2 at corruption 1
            Assert.Equal(4, pickups.Count);   // each orb: its own feedback, then the closing one
            Assert.False(xp.gameObject.activeSelf || gold.gameObject.activeSelf);
            TestWorld.None(errors);
        }

        // touched die, power-up and coins (by collect rate); a wallet spend takes the amount spent.
        [Fact]
        public void DicePowerUpsAndWallet()
        {
            var game = TestWorld.Play();
            void Touch<T>(System.Action<T> set) where T : Component =>
                Scene<T>(typeof(T).Name, set, typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().isTrigger = true;
            var wallet = AlmeTro.Currency.WalletSystem.Instance;
            // Raising the collect rate by 1 doubles coins: a value of 5 credits 10.
            wallet.CollectRate.AddModifier(new AttributeModifier(1f, "charm"));
            Touch<DicePickup>(d => d.type = DiceType.Reroll);
            Touch<PowerUpPickup>(p => p.type = PickupType.PhysicalPower);
            Touch<AlmeTro.Currency.CollectCurrency>(c => { c.collectableCurrency = AlmeTro.Currency.Currencies.Gold; c.collectableValue = 5; });
            Run(0.5f);

            Assert.Equal(4, Shuffler.Instance.currentReshuffle);
            Assert.Equal(1, game.diceCount);
            Assert.Equal(12f, Stat("PhysicalPower").Current);
            Assert.Equal(10, wallet.Gold);
            wallet.SubCurrency(AlmeTro.Currency.Currencies.Gold, 4);
            Assert.Equal(6, wallet.Gold);
        }

        // a slain enemy drops its table's pickups by chance around it, activated.
        [Fact]
        public void SlainEnemyDropsItsLoot()
        {
            TestWorld.Play(start: false);
            var xpOrb = Orb(CurrencyType.XP).gameObject;
            var goldOrb = Orb(CurrencyType.Gold).gameObject;
            // XP drops at 100 % (two orbs) and gold at 0 %, so the result does not depend on
            // chance.
            var enemy = TestWorld.Enemy(new Vector2(20f, 0f), 50f,
                l => l._lootConfig = new MobLootConfig { xp = Drops(100f, xpOrb, 2), gold = Drops(0f, goldOrb, 1) });
            TestWorld.Start();
            // 100 damage against 50 HP kills in one hit.
            TestWorld.Weapon(HeroProxy, 100f).Hit(enemy);
            PlayerLoop.Step(0.02f);

            var drops = TestWorld.Spawned(xpOrb);
            Assert.Equal(2, drops.Count);
            Assert.All(drops, d => Assert.True(d.GetComponent<XPPickUp>().activated && Vector2.Distance(d.transform.position, enemy.transform.position) <= 1f));
            Assert.Empty(TestWorld.Spawned(goldOrb));
            Assert.Equal(1, GameManager.Instance.commonKillCount);
            TestWorld.None(errors);
        }

        // Luck 60 doubles chances; the tier's shared table adds drops; shards only at night.
        [Fact]
        public void LuckTierTablesAndNightShards()
        {
            TestWorld.Play(start: false);
            var gold = Orb(CurrencyType.Gold).gameObject;
            var shard = Orb(CurrencyType.Nightshard).gameObject;
            // The tier's shared table rolls 50 %, which Luck 60 doubles to 100 %, so each elite
            // drops gold.
            Object.FindObjectOfType<ScarletLootConfig>().mobLootConfig.Add(new MobLootConfig { tier = LootTier.Elite, gold = Drops(50f, gold, 1) });
            ScarletLoot Elite(float x) => TestWorld.Enemy(new Vector2(x, 5f), 10f, l =>
            {
                l.tier = LootTier.Elite;
                l._lootConfig = new MobLootConfig { nightShard = Drops(100f, shard, 1) };
            });
            var (first, second) = (Elite(10f), Elite(-10f));
            TestWorld.Start();
            Stat("Luck").AddModifier(new AttributeModifier(60f, "clover"));
            var sword = TestWorld.Weapon(HeroProxy, 100f);

            // In the day: gold from the shared table, no shard.
            sword.Hit(first);
            Assert.Single(TestWorld.Spawned(gold));
            Assert.Empty(TestWorld.Spawned(shard));
            // A counter of 20 counts as night, so only the second elite can drop its shard.
            JALMEFEN.DayCycle.Time.TimeCounter.Instance.timeInFloat = 20f;
            sword.Hit(second);
            Assert.Equal(2, TestWorld.Spawned(gold).Count);
            Assert.Single(TestWorld.Spawned(shard));
        }

        // a pick adds the offered talent, spends the last point, closes the offers and unfreezes.
        [Fact]
        public void LevelUpOfferPickAddsTheTalent()
        {
            TestWorld.Play(BuildHero(starterKit: Kit("kit", Weapon("sword"))), start: false);
            var offers = BuildLevelUpUi();
            TestWorld.Start();
            Shuffler.Instance.allRelics.Add(Weapon("axe"));
            LevelManager.Instance.SendXP(10);
            Run(2.5f); // 1.2 s, then the cards scale in one by one
            Assert.Same(offers, Current);

            var offered = offers.talents[0].talent.id; // "axe", or the gold bag when the loyalty roll finds none
            Menus.Click(offers.talents[0].Button);
            PlayerLoop.Step(0.02f);
            Assert.True(HeroProxy.HasTalent(offered));
            // One level gives one point, spent by the pick.
            Assert.Equal(0, ScarletLevel.Instance.points);
            Assert.Null(Current);
            Assert.Equal(1f, Time.timeScale);
            TestWorld.None(errors);
        }

        // the hero's own weapons are offered, banished ones not; picking an owned one levels it.
        [Fact]
        public void OffersHeroWeaponsSkipBanishedAndLevelOwned()
        {
            TestWorld.Play(BuildHero(starterKit: Kit("kit", Weapon("sword"))), start: false);
            var offers = BuildLevelUpUi();
            TestWorld.Start();
            var blade = Weapon("ninn-blade");
            blade.possibleHeroes = PossibleHeroes.Ninn;
            Shuffler.Instance.heroesRelics.Add(blade);
            Shuffler.Instance.allRelics.Add(Weapon("axe"));
            Shuffler.Instance.AddOnBanishList("axe");
            Assert.Equal(new[] { "ninn-blade" }, Shuffler.Instance.GetPossibleNewWeapons().Select(t => t.id));

            // Two points, so the pick leaves one over.
            ScarletLevel.Instance.points = 2;
            // The offered sword is already owned, so picking it raises its level instead of adding
            // it again.
            offers.Init(new[] { Weapon("sword") });
            Menus.Click(offers.talents[0].Button);
            Assert.Equal(1, HeroProxy.talents.Single(t => t.id == "sword").talentLevel);
        }

        // the vendor on the start's map: by it, Interact opens its shop (the level-up screen in vendor mode) with the
        // vendor offers priced in hunter points; an offer dearer than the points held is refused, one within them is sold.
        [Fact]
        public void VendorSellsItsOffersForHunterPoints()
        {
            TestWorld.Heroes();   // no mobs, no level-ups on the way
            Object.FindObjectOfType<Chest>().gameObject.SetActive(false);   // nor the map's chest
            Run(0.5f);
            Vector2 way;
            // At most 300 moves of 0.1 s, so a hero who never reaches the vendor ends the loop
            // after 30 s.
            for (var t = 0; t < 300 && (way = ((GameObject)World.Get(VendorManager.Instance, "_vendor")).transform.position - Hero.Instance.transform.position).magnitude > 1f; t++)
            {
                Input.Move.SetValue(way.normalized);   // he walks to it (the map streams in around him)
                Run(0.1f);
            }
            Input.Move.SetValue(Vector2.zero);
            // The hero comes to a stop next to the vendor before Interact is pressed.
            Run(0.3f);
            Input.Interact.Press();
            Run(2f);
            var shop = Relics.LevelUPUIController.Instance;
            Assert.True(Current == shop && shop.VendorMode && VendorManager.Instance.vendorOpen);
            int Price(GartaRel.Talents.LevelTalentViewer card) => int.Parse(((TMPro.TextMeshProUGUI)World.Get(card, "price")).text);
            // The first card with a positive price is taken as a vendor offer.
            var card = shop.talents.First(c => Price(c) > 0);
            Assert.True(card.talent.vendorOnly);

            Menus.Click(card.Button);                                           // no hunter points yet
            Assert.Same(shop, Current);
            Assert.False(HeroProxy.HasTalent(card.talent.id));
            GameManager.Instance.hunterPoints = 200;
            Menus.Click(card.Button);
            Assert.True(HeroProxy.HasTalent(card.talent.id));
            // The card's shown price is exactly what the sale takes.
            Assert.Equal(200 - Price(card), GameManager.Instance.hunterPoints);
            Assert.Null(Current);
            Assert.False(VendorManager.Instance.vendorOpen);
            TestWorld.None(errors);
        }

        // the loot sensor opens a chest: drops shown, gold added; Interact closes and gives the drops.
        [Fact]
        public void ChestOpensDropsAndConfirmGivesThem()
        {
            var game = TestWorld.Play(start: false);
            World.Pointers();
            var chest = BuildChestUi();
            TestWorld.Start();
            Shuffler.Instance.allRelics.Add(Weapon("axe"));
            // Half a unit away, inside the hero's loot sensor.
            Chest(new Vector2(0.5f, 0f));
            Run(1f);

            Assert.Same(chest, Current);
            Assert.InRange(game.gold, 90f, 350f);
            var drops = chest.drops.Where(d => d.gameObject.activeSelf).Select(d => d.talent.id).ToList();
            // Only an odd number of drops is shown, 1, 3 or 5.
            Assert.Contains(drops.Count, new[] { 1, 3, 5 });
            // A further 1.5 s pass before Interact is pressed.
            Run(1.5f);
            Input.Interact.Press();
            PlayerLoop.Step(0.02f);
            Assert.Null(Current);
            Assert.All(drops, id => Assert.True(HeroProxy.HasTalent(id)));
            TestWorld.None(errors);
        }
    }
}
