/*
 * Runs the menus, the save profile, settings, language and the run screens the way the game starts
 * them. Each test builds its scenes with the shared helpers, steps PlayerLoop by fixed deltas,
 * drives them with taps, clicks and added input devices, and reads private fields by name through
 * World.Get. Reload resets the player loop between a write and the next start; the profile or
 * settings are then built again and read back. Tests that watch the log take TestWorld.Errors
 * first and check TestWorld.None last. Dispose puts HOME and the streaming-assets path back after
 * the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GartaRel.UI;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using TalvoNo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;
using static GartaRel.Example.Menus;
using ExistingStats = AlmeTro.RPG.TOSRpg.ExistingStats;
using Hero = AlmeTro.RPG.Hero;
using TMP = TMPro.TextMeshProUGUI;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // Menus, save, settings and text: each job started where the game starts it, on the stand-ins.
    public class MenuTests : WorldTest, IDisposable
    {
        /// <summary>
        /// Read when the instance is built, one instance per xUnit test, so this is HOME from
        /// before the test.
        /// </summary>
        readonly string _home = Environment.GetEnvironmentVariable("HOME");
        /// <summary>
        /// The folder tree from Folders(); only the language test hands it to
        /// TestWorld.StreamingAssets.
        /// </summary>
        readonly string _root = Folders();

        /// <summary>
        /// Declared with new on a class that lists IDisposable again, so disposal reaches it; the
        /// base cleanup runs before HOME and the path are restored.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Environment.SetEnvironmentVariable("HOME", _home);
            Application.streamingAssetsPath = null;
        }

        /// <summary>
        /// Called again after Reload to get the profile that the new start builds.
        /// </summary>
        static ScarletSave Profile() => Scene<ScarletSave>("ScarletSave");

        /// <summary>
        /// Ends one simulated game start; anything not written before this call is not expected
        /// back.
        /// </summary>
        static void Reload() => PlayerLoop.Reset();

        // what the menus put in the profile is written and comes back on the next start.
        [Fact]
        public void ProfileIsWrittenAndLoadedOnTheNextStart()
        {
            var save = Profile();
            save.gold = 120;
            save.PersistPerk(ExistingStats.Armor, 3);
            save.RegisterTalent(new TalentState { id = "fury", talentLevel = 2 }, true, false);
            save.SelectTalent("fury", true, 0);
            save.SetSelectedCharacterPassive(Heroes.Lance, "lance-passive");
            save.GetMapById("ocean").unlockedCorruptionLevel = 4;
            // All the changes above are set before this single Write; the checks after Reload read
            // what the next start loads.
            save.Write();

            Reload();
            save = Profile();
            Assert.Equal(120, save.gold);
            Assert.Equal(3, save.PerkStates[ExistingStats.Armor].amount);
            Assert.Equal(2, save.offensiveTalents["fury"].talentLevel);
            Assert.Equal("fury", save.offensiveTierSelection[0]);
            Assert.Equal("lance-passive", save.characterSelectedPassives[Heroes.Lance].selectedTalentId);
            Assert.Equal(4, save.GetMapById("ocean").unlockedCorruptionLevel);
        }

        // a broken save file is read from its backup and written anew, a lost map table from the map string; all copies broken: a new slot.
        [Fact]
        public void BrokenSaveIsRecoveredFromItsBackups()
        {
            var save = Profile();
            (save.nightshard, save.GetMapById("plaguelands").unlockedCorruptionLevel) = (42, 6);
            save.Write();
            // Overwrites the saved map table with an empty one; plaguelands still reads 6 after
            // the reload.
            ES3.Save("maps", new Dictionary<string, MapState>());
            Reload();
            save = Profile();
            Assert.Equal(6, save.GetMapById("plaguelands").unlockedCorruptionLevel);
            // Raising ocean by 3 through the redundancy path reads back as corruption level 4 from
            // the same path.
            save.IncrementMapProgressOnRedundancy("ocean", 3);
            Assert.Equal(4, save.GetMapStateFromRedundancy("ocean").unlockedCorruptionLevel);
            Reload();

            // Save files sit in persistentDataPath under the names used below.
            var file = (string name) => Path.Combine(Application.persistentDataPath, name);
            // Only the main slot is corrupted here, and nightshard 42 still loads on the next
            // read.
            File.WriteAllText(file("SaveFile.es3"), "{ broken");
            save = Profile();
            Assert.Equal(42, save.nightshard);
            save.Write();
            Assert.Equal(42, ES3.Load<int>("nightshard"));   // the next write makes the unreadable slot anew
            Reload();
            // The main file and both "001" and "002" are corrupted, so no copy can be read:
            // nightshard comes back as 0 and nightpine as unlocked.
            foreach (var name in new[] { "SaveFile.es3", "001", "002" }) File.WriteAllText(file(name), "{ broken");
            save = Profile();
            Assert.Equal(0, save.nightshard);
            Assert.True(save.GetMapById("nightpine").unlocked);
        }

        // the options menu applies each change, saves Settings.json, and the next start loads it.
        [Fact]
        public void SettingsAreAppliedSavedAndLoadedOnTheNextStart()
        {
            var errors = TestWorld.Errors();
            // Base returns the options controller; the loop then runs 0.2 s in 0.1 s steps until
            // it reports loaded.
            var settings = Base();
            PlayerLoop.Run(0.2f, 0.1f);
            Assert.True(settings.loaded);
            settings.master.value = 0.5f;
            // One step down on vsync and one step up on resolution give vSyncCount 0 and 1600×900
            // after Apply.
            Click(settings.vsyncSetter.minus);
            Click(settings.resolutionSetter.plus);
            // A step is needed before Apply's button shows as active.
            PlayerLoop.Step(0.1f);
            Assert.True(settings.apply.gameObject.activeSelf);
            Click(settings.apply);

            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            Assert.Equal(0, QualitySettings.vSyncCount);
            // −6.02 dB is 20·log10(0.5), the mixer level for a linear volume of 0.5, checked
            // within 0.01.
            Assert.True(settings.mixer.GetFloat("MasterVolume", out var db) && Math.Abs(db + 6.02f) < 0.01f);
            Assert.Contains("\"masterVolume\": 0.5", File.ReadAllText(TestWorld.SettingsFile));

            Reload();
            QualitySettings.vSyncCount = 1;
            settings = Base();
            PlayerLoop.Run(0.2f, 0.1f);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(0.5f, settings.master.value);
            Assert.True(settings.mixer.GetFloat("MasterVolume", out db) && Math.Abs(db + 6.02f) < 0.01f);
            TestWorld.None(errors);
        }

        // in the demo build a hero unlocked by play stays locked even when earned: its click is refused.
        [Fact]
        public void DemoBuildKeepsItsLocks()
        {
            Base();
            Profile().unlockableState["unlock-lance"] = new UnlockableState("unlock-lance", 1);
            Menus.Unlockables();
            Characters(Heroes.Vylat, Heroes.Lance);
            var heroes = Get<List<HeroViewer>>(CharacterMenu(Heroes.Vylat, Heroes.Lance), "heroViewers");
            PlayerLoop.Step(0.1f);
            Ui.Open("char-selection");

            Assert.True(UnlockableDatabase.Instance.IsUnlockableUnlocked("unlock-lance"));
            // The click is refused: the current hero stays Vylat and Lance's demo lock stays
            // shown.
            Click(heroes[1].button);
            Assert.Equal(Heroes.Vylat, GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero);
            Assert.True(heroes[1].demoLock.activeSelf);
            Assert.True(heroes[0].button.interactable && !heroes[0].demoLock.activeSelf);
        }

        // the shipped English file is read at start; the first-boot pick of a language swaps texts and font.
        [Fact]
        public void PickedLanguageSwapsTextsAndFont()
        {
            TestWorld.StreamingAssets(_root);
            // Adds a Japanese file with a single key, ocean → 海.
            TestWorld.Language("ja", "Japonês", ("ocean", "海"));
            var errors = TestWorld.Errors();
            var menu = false;
            Scenes.RegisterScene("Main Menu", () => menu = true);
            Base();
            Fonts();
            var intl = IntlText("map-name");
            var label = intl.GetComponent<TMP>();
            (intl.key, intl.fallback) = ("ocean", "ocean");
            Screens.LanguageScene();
            PlayerLoop.Run(1f, 0.1f);

            Assert.Equal("Ocean", label.text);
            Assert.Equal("Plaguelands", JALMEFEN.Language.Intl.Get("plaguelands", "plaguelands"));

            Assert.Equal("language", Ui.current.ID);   // the first start
            Click(Get<PXButton>(UnityEngine.Object.FindObjectsOfType<LanguageViewer>().Single(v => v.langID == "ja"), "button"));
            Assert.Equal("海", label.text);
            Assert.Equal(Japanese, label.font);
            // The Japanese file has no "plaguelands" key, so Get returns its fallback
            // "plaguelands" instead of the English "Plaguelands".
            Assert.Equal("plaguelands", JALMEFEN.Language.Intl.Get("plaguelands", "plaguelands"));
            Assert.Equal("ja", SettingsController.Data.language);
            PlayerLoop.Run(0.3f, 0.1f);
            Assert.True(menu);
            TestWorld.None(errors);
        }

        // each language the options' setter offers ships its file, so the game's texts read in it.
        [Fact]
        public void EveryOfferedLanguageLoads()
        {
            var settings = Base();
            PlayerLoop.Run(0.2f, 0.1f);
            var texts = new HashSet<string>();
            // Each index of the setter goes through the same handler the options menu calls.
            for (var i = 0; i < Screens.Languages.Length; i++)
            {
                settings.LanguageSetterOnValueChanged(i);
                Assert.Equal(SettingsController.Data.language, JALMEFEN.Language.Intl.currentLanguage?.id);
                // The fallback is empty, so two languages missing the key would both add "" and
                // shrink the set below the count checked after the loop.
                texts.Add(JALMEFEN.Language.Intl.Get("plaguelands", ""));
            }
            Assert.Equal(Screens.Languages.Length, texts.Count);   // each read from its own file
        }

        // Escape opens the status UI, Next switches to the next UI, Back closes; a permanent UI stays.
        [Fact]
        public void UIManagerOpensSwitchesAndClosesUIsFromInput()
        {
            Base();
            var ui = Ui;
            // Status names map as its next UI, and both UIs have a back action.
            var status = Ui<FadeUIController>("status", u => { World.Set(u, "next", "map"); World.Set(u, "hasBack", true); });
            var map = Ui<FadeUIController>("map", u => World.Set(u, "hasBack", true));
            var closed = 0;
            ui.OnCloseUI += () => closed++;
            PlayerLoop.Run(0.1f, 0.02f);   // the UIs' Start waits its frames

            Tap(Keys.Player.Escape);
            Assert.Same(status, ui.current);
            // 1.1 s in 0.1 s steps lets the fade-in finish at alpha 1.
            PlayerLoop.Run(1.1f, 0.1f);
            Assert.Equal(1f, status.GetComponent<CanvasGroup>().alpha);

            // Next follows status's "next" field, so map becomes current.
            Tap(Keys.UI.Next);
            Assert.Same(map, ui.current);
            PlayerLoop.Run(1.1f, 0.1f);
            Assert.False(Get<GameObject>(status, "obj").activeSelf);

            // While map is permanent, opening status leaves map current.
            map.Permanent = true;
            ui.Open("status");
            Assert.Same(map, ui.current);
            // Back still closes the permanent UI; the two closes counted are status replaced by
            // map and then map itself.
            Tap(Keys.UI.Back);
            Assert.Null(ui.current);
            Assert.Equal(2, closed);
        }

        // the character menu shows the picked hero's kit, keeps the passive and glyph picked, and levels talents for currency.
        [Fact]
        public void CharacterMenuShowsTheHeroAndSpendsOnItsTalents()
        {
            Base();
            var save = Profile();
            // 7 bloodgem; two ActionOne taps on the ultimate leave 2, so one level cost 5 and the
            // ultimate ends at level 1.
            save.bloodgem = 7;
            Characters(Heroes.Vylat, Heroes.Ninn);
            var menu = CharacterMenu(Heroes.Vylat, Heroes.Ninn);
            PlayerLoop.Run(0.1f, 0.02f);   // the UIs' Start waits its frames
            Ui.Open("char-selection");
            // Vylat, the first hero passed in, is shown before any click.
            Assert.Equal("Vylat-weapon", Shown(menu, "weaponName"));

            var heroes = Get<List<HeroViewer>>(menu, "heroViewers");
            Click(heroes[1].button);
            Assert.Equal(Heroes.Ninn, GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero);
            Assert.Equal("Ninn-weapon", Shown(menu, "weaponName"));
            // Switching to Ninn picks the hero's first passive, Ninn-p1.
            Assert.Equal("Ninn-p1", save.characterSelectedPassives[Heroes.Ninn].selectedTalentId);

            var passives = Get<List<GartaRel.Talents.PassiveViewer>>(menu, "passives");
            // Picking the second passive also picks that passive's first glyph, Ninn-p2-g1.
            Click(TestWorld.ButtonOf(passives[1]));
            Assert.Equal("Ninn-p2", save.characterSelectedPassives[Heroes.Ninn].selectedTalentId);
            Assert.Equal("Ninn-p2-g1", save.selectedGlyphs["Ninn-p2"]);

            var ultimate = TestWorld.ButtonOf(Get<Component>(menu, "ultimate"));
            // ActionOne acts on the selected object, so the ultimate's button is selected before
            // the taps.
            EventSystem.current.SetSelectedGameObject(ultimate.gameObject);
            Assert.Equal("Ninn-ult", Shown(menu, "ultimateName"));
            Tap(Keys.UI.ActionOne);
            Tap(Keys.UI.ActionOne);
            Assert.Equal(2, save.bloodgem);
            Assert.Equal(1, save.characterTalents["Ninn-ult"].talentLevel);
        }

        static UIManager Ui => UIManager.Instance;
        static PXSpacialOrientation Keys => PXInputManager.Input;
        static T Get<T>(object o, string field) => (T)World.Get(o, field);


        static string Shown(Component ui, string field) => Get<TMP>(ui, field).text;

        // in the demo build the map menu keeps its lock: the corruption stays at 1 even when more is earned; Start
        // loads the run on the first map with the rewards shown.
        [Fact]
        public void MapMenuStartsTheRunOnTheFirstMapAtCorruptionOneInTheDemo()
        {
            var errors = TestWorld.Errors();
            Base();
            // Corruption 3 is earned on nightpine, yet the demo keeps the slider at 1 and not
            // interactable.
            Profile().GetMapById("nightpine").unlockedCorruptionLevel = 3;
            Scale();
            var menu = MapMenu();
            // A "loading" UI is registered for the Start step.
            Ui<FadeUIController>("loading");
            var loaded = "";
            Scenes.RegisterScene("Heroes", () => loaded += "Heroes;");
            Scenes.RegisterScene("Selective UIs", () => loaded += "Selective UIs;");
            PlayerLoop.Run(0.1f, 0.02f);   // the UIs' Start waits its frames
            Ui.Open("maps");

            var slider = Get<UnityEngine.UI.Slider>(menu, "corruptionSlider");
            Assert.True(Get<GameObject>(menu, "demoLock").activeSelf);
            Assert.False(slider.interactable);
            Assert.Equal(1f, slider.value);
            // The texts shown for corruption 1: +10% gold and +5% enemy power.
            Assert.Equal("+10%", Shown(menu, "goldAmount"));
            Assert.Equal("+Enemy Power 5%", Shown(menu, "enemyAmount"));

            Tap(Keys.UI.Start);
            PlayerLoop.Run(1.2f, 0.1f);
            Assert.Equal("Heroes;Selective UIs;", loaded);
            Assert.Equal("nightpine", ScarletScale.CurrentMapId);
            Assert.Equal(1, ScarletScale.Instance.currentCorruptionLevel);
            TestWorld.None(errors);
        }

        // the power-up shop sells a stat perk for gold, kept in the profile, and refuses it when the gold is short;
        // in the demo build a racial level is refused.
        [Fact]
        public void PowerUpShopSellsPerksForGoldAndKeepsRacialsLockedInTheDemo()
        {
            var errors = TestWorld.Errors();
            Base();
            var save = Profile();
            (save.gold, save.nightshard) = (15, 7);
            // Set before the shop is built, for the hero whose shop it is.
            GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero = Heroes.Vylat;
            var shop = PowerUps(Heroes.Vylat);
            var perk = StatPerk(ExistingStats.MagicArmor);
            PlayerLoop.Step(0.02f);
            Assert.Equal("10", perk.priceTmp.text);

            // Two clicks: the first costs 10 (15 → 5), and the second is refused because 5 is
            // below the price of 10, so the amount is 1.
            Click(perk.upgradeButton);
            Click(perk.upgradeButton);
            Assert.Equal(5, save.gold);
            Assert.Equal(1, save.PerkStates[ExistingStats.MagicArmor].amount);
            Assert.Equal("Rank I <color=#2BD007>+2%", perk.rankTmp.text);

            // Selected and then tapped, as a gamepad would do; in the demo the racial is refused,
            // leaving nightshard at 7.
            EventSystem.current.SetSelectedGameObject(shop.racials[0].button.gameObject);
            Tap(Keys.UI.ActionOne);
            Assert.Equal(7, save.nightshard);
            Assert.False(save.characterTalents.ContainsKey("Vylat-racial"));
            Assert.True(shop.demoLock.activeSelf);
            TestWorld.None(errors);
        }

        // the talent shop levels a tier talent for gold (the first one picked), refuses it when the gold is short,
        // and in the demo build keeps the tiers past the first locked.
        [Fact]
        public void TalentShopLevelsATierTalentAndKeepsLaterTiersLockedInTheDemo()
        {
            var errors = TestWorld.Errors();
            Base();
            var save = Profile();
            (save.gold, save.nightshard) = (15, 500);
            MainMenu();
            var shop = Shops.TalentShop();
            PlayerLoop.Run(0.1f, 0.02f);   // the UIs' Start waits its frames
            Assert.Equal("fury", save.offensiveTierSelection[0]);
            UIManager.Instance.Open("talents");

            EventSystem.current.SetSelectedGameObject(shop.offensiveTalents[0].button.gameObject);
            // The first tap levels fury (15 → 5) and the second is refused for short gold, leaving
            // level 1.
            Tap(Keys.UI.ActionOne);
            Tap(Keys.UI.ActionOne);
            Assert.Equal(5, save.gold);
            Assert.Equal(1, save.offensiveTalents["fury"].talentLevel);

            // Unlocking tier 1 is refused: nightshard stays 500, the tier stays 0, and the demo
            // lock is shown.
            Click(shop.offensiveTier[1].unlockButton);
            Assert.Equal((500, 0), (save.nightshard, save.currentTalentOffensiveTier));
            Assert.True(shop.offensiveTier[1].demoLock.activeSelf);
            TestWorld.None(errors);
        }

        // the HUD of the start's scene follows the hero: name, HP bar and text in the run's HP colour, XP bar,
        // ultimate meter, the weapon in its slot, buffs and hunter points; the mastery panel shows the weapon's class mastery.
        [Fact]
        public void HudFollowsTheHerosHealthXpAndUltimate()
        {
            var errors = TestWorld.Errors();
            RunScene.BuildPersistent(new SettingsData { damageMeter = 0 });
            var scythe = RunScene.Weapon("scythe");
            scythe.talentSubType = TalentSubtype.Necromancer;
            var game = RunScene.BuildGameplayScene(RunScene.BuildHero("Vylat", Heroes.Vylat, RunScene.Kit("vylat-kit", scythe), hp: 100f), Heroes.Vylat);
            var xp = RunScene.BuildXpBar();
            Hud.Build();
            var masteries = Masteries.Build();
            Masteries.Join(masteries);
            var panel = Get<List<GartaRel.UI.MasteryUISet>>(Masteries.Panel(masteries.Keys), "loyaltyList");
            var (hud, ultimate) = (UnityEngine.Object.FindObjectOfType<HPUIController>(), UnityEngine.Object.FindObjectOfType<UltimateUIController>());
            var slots = UnityEngine.Object.FindObjectOfType<WeaponUIController>().weapons;
            TestWorld.Start();
            var hero = Hero.Instance;
            Assert.Equal("Vylat", Shown(hud, "heroNameText"));

            // 40 damage out of 100 HP leaves 60: a 0.6 fill and "60/100".
            hero.Health.DirectDamage(40f);
            LevelManager.Instance.SendXP(5);
            // A full special meter makes the ultimate button show.
            hero.special = hero.specialNeeded;
            var rage = Talents.Prefab("rage");
            rage.showAsBuff = true;
            hero.TalentProxy.Give(rage);
            game.hunterPoints = 3;
            // One second in 0.05 s steps lets the bars reach their values before they are read.
            PlayerLoop.Run(1f, 0.05f);
            Assert.Equal(0.6f, TestWorld.Fill(Get<PXJuicyBar>(hud, "hpJuicyBar")), 2);
            Assert.Equal("HP <color=#D93603>60/100", Shown(hud, "hpText"));
            Assert.Equal(ScarletLevel.Instance.NormalizedXP / 100f, TestWorld.Fill(Get<PXJuicyBar>(xp, "juicyBar")), 2);
            Assert.True(ScarletLevel.Instance.NormalizedXP > 0);
            Assert.True(Get<GameObject>(ultimate, "button").activeSelf);
            // Only the first slot holds a weapon, the scythe, so its icon alpha is 1 and the
            // second's is 0.
            Assert.Equal((1f, 0f), (slots[0].iconFade.alpha, slots[1].iconFade.alpha));
            Assert.Equal("rage", Assert.Single(UnityEngine.Object.FindObjectsOfType<BuffViewer>()).talent.id);
            Assert.Equal("3", UnityEngine.Object.FindObjectOfType<HunterPointsTextView>().GetComponent<TMP>().text);
            Assert.Same(masteries[TalentSubtype.Necromancer], World.Get(panel.Single(p => p.masteryViewer != null).masteryViewer, "_mastery"));
            TestWorld.None(errors);
        }

        // at the run's end the results screen shows the map, corruption, counters, time, damage rows and unlocks.
        [Fact]
        public void ResultsScreenSumsUpTheRun()
        {
            var errors = TestWorld.Errors();
            // Corruption 3 is shown as "Corruption 3" on the results screen.
            RunScene.BuildPersistent(corruption: 3);
            TestWorld.TextAndSettings();
            ScarletScale.Instance.SetCurrentMap("ocean");
            var won = Menus.Unlockable("first-win", "First Win");
            var game = RunScene.BuildGameplayScene(RunScene.BuildHero(), inspector: g => g.unlockableDatabase.unlockables.Add(won));
            Scene<JALMEFEN.DayCycle.Time.TimeCounter>("Clock");
            Scene<GartaRel.Allies.Mission.MissionManager>("Missions", m =>
            {
                foreach (var f in new[] { "missionText", "completedFlag", "failedFlag" }) World.Set(m, f, Text(f));
            });
            var results = Menus.Results();
            TestWorld.Start();
            // 65 s at 0.5 s steps moves the clock past one minute, hence "Time 01:0x".
            PlayerLoop.Run(65f, 0.5f);

            (game.commonKillCount, game.gold) = (12, 1500f);
            // The damage rows come in the order tracked, sword (300) before fireball (100), and
            // the value text starts with the amount and then an opening parenthesis.
            ScarletTracker.Instance.TrackDamage("sword", 300f);
            ScarletTracker.Instance.TrackDamage("fireball", 100f);
            com.ootii.Messages.MessageDispatcher.SendMessage("first-win");
            // The game over screen is due after 0.1 s, well within the 0.5 s run that follows.
            Hero.Instance.ScarletController.LoadGameOverScreenDelayed(0.1f);
            PlayerLoop.Run(0.5f, 0.1f);

            Assert.Same(results, Ui.current);
            Assert.Equal("Ocean", Shown(results, "mapNameTMP"));
            Assert.Equal("Corruption 3", Shown(results, "corruptionTMP"));
            Assert.Equal("12", Shown(results, "enemiesSlayedText"));
            Assert.Equal("1.5K", Shown(results, "goldText"));
            Assert.Matches(@"^Time 01:0\d$", Get<Component>(results, "timeText").GetComponent<TMP>().text);
            Assert.True(Get<GameObject>(results, "victory").activeSelf);
            var rows = Get<GameObject>(results, "damageStatsContainer").GetComponentsInChildren<GameplayStatsViewer>();
            Assert.Equal(new[] { "sword", "fireball" }, rows.Select(r => r.id.text));
            Assert.StartsWith("<color=#E1C8A7>300</color> (", rows[0].value.text);
            var unlocks = Get<RectTransform>(results, "unlockableParent").GetComponentsInChildren<GartaRel.Unlockables.UnlockableGOViewer>();
            Assert.Equal("First Win", Get<TMP>(unlocks.Single(), "title").text);
            TestWorld.None(errors);
        }

        // the main menu plays its intro until a key is pressed, then Start leads to the character menu.
        [Fact]
        public void MainMenuIntroWaitsForAKeyThenStartOpensCharacterSelect()
        {
            var errors = TestWorld.Errors();
            Base();
            Profile();
            var menu = MainMenu();
            Ui<FadeUIController>("char-selection");
            // Removed again at the end of the test so later tests start without it.
            var keyboard = InputSystem.AddDevice<Keyboard>();
            // With no key pressed for 5 s the buttons stay blocked and the menu bats are present.
            PlayerLoop.Run(5f, 0.1f);
            Assert.Same(menu, Ui.current);
            Assert.Equal("v1.0.0", Shown(menu, "version"));
            Assert.True(Get<GameObject>(menu, "blockButtons").activeSelf);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<MenuBat>());

            keyboard.anyKey.Press();
            // 4 s after a key the block is gone and the menu has faded in to alpha 1.
            PlayerLoop.Run(4f, 0.1f);
            Assert.False(Get<GameObject>(menu, "blockButtons").activeSelf);
            Assert.Equal(1f, Get<CanvasGroup>(menu, "menuFade").alpha);

            Click(Get<PXButton>(menu, "settings"));
            Assert.Equal("options", Ui.current.ID);
            // Back from the options returns to the main menu.
            Tap(Keys.UI.Back);
            Assert.Same(menu, Ui.current);

            Click(Get<PXButton>(menu, "start"));
            PlayerLoop.Run(2f, 0.1f);
            Assert.Equal("char-selection", Ui.current.ID);
            InputSystem.RemoveDevice(keyboard);
            TestWorld.None(errors);
        }

        // the starter kit gives only the passive picked for the hero; an unlockable counts its trigger, rewards once
        // unlocked and is saved; with Steam not running no stat is sent.
        [Fact]
        public void KitsGiveThePickedPassiveAndUnlockablesCountTheirTrigger()
        {
            var errors = TestWorld.Errors();
            var save = RunScene.BuildPersistent();
            // Both passives are in the kit and flagged for Ninn; only ninn-p2, the one picked, is
            // expected among the hero's talents.
            save.SetSelectedCharacterPassive(Heroes.Ninn, "ninn-p2");
            var passives = new[] { Talents.Prefab("ninn-p1"), Talents.Prefab("ninn-p2") };
            foreach (var p in passives) (p.handlePassiveLoad, p.owners) = (true, Heroes.Ninn);
            var kit = RunScene.Kit("ninn-kit", passives[0], passives[1], Talents.Prefab("dagger", type: TalentType.Weapon));
            var hunter = Menus.Unlockable("kill-elite", "Hunter");
            (hunter.amountToUnlock, hunter.incrementByEventAmount, hunter.givesGold, hunter.goldAmount) = (10, true, true, 50);
            hunter.steamStat = ScriptableObject.CreateInstance<HeathenEngineering.SteamworksIntegration.IntStatObject>();
            var game = RunScene.BuildGameplayScene(RunScene.BuildHero(starterKit: kit), inspector: g => g.unlockableDatabase.unlockables.Add(hunter));
            TestWorld.Start();
            var ids = Hero.Instance.TalentProxy.talents.Select(t => t.id).ToList();
            Assert.Contains("ninn-p2", ids);
            Assert.Contains("dagger", ids);
            Assert.DoesNotContain("ninn-p1", ids);

            // Each message carries 6: the first gives 6 with no gold; the next makes 6 + 6 = 12,
            // which reaches 10 and pays 50. The saved count reads 10, not 18, and the gold is 50,
            // not 100.
            com.ootii.Messages.MessageDispatcher.SendMessage(null, "kill-elite", 6);
            Assert.Equal(0f, game.gold);
            com.ootii.Messages.MessageDispatcher.SendMessage(null, "kill-elite", 6);
            com.ootii.Messages.MessageDispatcher.SendMessage(null, "kill-elite", 6);
            Assert.Equal(50f, game.gold);
            game.SaveStuff();
            Assert.Equal(10, save.unlockableState["kill-elite"].currentAmount);
            Assert.Equal(0, hunter.steamStat.Value);
            TestWorld.None(errors);
        }

        // the smuggler of the start's scene, met on the map, offers the map's two stat deals; a shining coin buys one
        // for good, the hero gets it and the smuggler leaves; without a coin nothing is bought.
        [Fact]
        public void SmugglerSellsAStatDealForAShiningCoin()
        {
            var errors = TestWorld.Errors();
            var save = RunScene.BuildPersistent();
            save.shiningCoin = 1;
            TestWorld.TextAndSettings();
            ScarletScale.Instance.SetCurrentMap("nightpine");
            RunScene.BuildGameplayScene(RunScene.BuildHero());
            var smuggler = SmugglerUIController.Instance;
            // Placed 1.5 units from the hero so that Interact reaches it after 0.2 s.
            var npc = RunScreens.SmugglerAt(new Vector2(1.5f, 0f));
            var viewers = Get<DealViewer[]>(smuggler, "viewers");
            var heard = TestWorld.Listen("smuggler-exit");
            TestWorld.Start();

            PlayerLoop.Run(0.2f, 0.02f);
            Tap(Keys.Player.Interact);
            Assert.Same(smuggler, Ui.current);
            Assert.Equal("Increases Move Speed permanently by +10%", Shown(viewers[1], "descriptionTmp"));
            // A second passes after the screen opens and before the choice is tapped.
            PlayerLoop.Run(1f, 0.1f);
            // SelectionOne takes the first deal, armor: the coin goes 1 → 0, deals[Armor] becomes
            // 1 and the hero's armor reads 5.
            Tap(Keys.UI.SelectionOne);
            Assert.Equal(0, save.shiningCoin);
            Assert.Equal(1, save.deals[(int)ExistingStats.Armor]);
            Assert.Equal(5f, Hero.Instance.Stats.GetFloatStat("Armor").Current);
            Assert.Null(Ui.current);
            Assert.Equal(new[] { "smuggler-exit" }, heard);
            PlayerLoop.Run(1.2f, 0.1f);
            // Unity's overloaded == reports a destroyed object as null, so this passes once the
            // smuggler has been removed.
            Assert.True(npc == null);

            Ui.Open("smuggler");
            PlayerLoop.Run(1f, 0.1f);
            // With no coin left, the second deal (move speed) is refused and its count stays 0.
            Tap(Keys.UI.SelectionTwo);
            Assert.Equal(0, save.deals[(int)ExistingStats.MoveSpeed]);
            TestWorld.None(errors);
        }

        // with a gamepad the prompts turn to its buttons and an open UI gets a virtual mouse moved by the stick.
        [Fact]
        public void GamepadDrivesAVirtualCursorAndButtonPrompts()
        {
            var errors = TestWorld.Errors();
            Base();
            var refs = ScriptableObject.CreateInstance<ButtonReferences>();
            (refs.buttonXbox, refs.keyboardKey) = (Toggle(), Toggle());
            var prompt = Scene<ButtonGetter>("Prompt", b => (b.button, b.buttonReferences) = (Image("prompt"), refs));
            Ui<FadeUIController>("status");
            PlayerLoop.Run(0.1f, 0.02f);   // the UIs' Start waits its frames
            Assert.Same(refs.keyboardKey.sprite, prompt.button.sprite);

            var pad = InputSystem.AddDevice<Gamepad>();
            // Switching the control scheme to the gamepad swaps the prompt to the Xbox sprite and,
            // once a UI opens, adds the virtual mouse.
            PXInputManager.PlayerInput.SwitchCurrentControlScheme("Gamepad", pad);
            Ui.Open("status");
            var mouse = Mouse.current;
            var start = mouse.position.ReadValue();
            // The stick pushed right for 0.5 s has to move the cursor more than 10 pixels.
            Keys.Player.Move.SetValue(new Vector2(1f, 0f));
            PlayerLoop.Run(0.5f, 0.05f);
            Assert.True(mouse.position.ReadValue().x > start.x + 10f);
            Assert.Same(refs.buttonXbox.sprite, prompt.button.sprite);

            Ui.Close();
            // Closing the UI removes the virtual mouse device.
            Assert.False(mouse.added);
            InputSystem.RemoveDevice(pad);
            TestWorld.None(errors);
        }

        /// <summary>
        /// An enabled toggle whose sprite is built with no texture and a default rect and pivot.
        /// </summary>
        static JALMEFEN.Utility.SpriteToggle Toggle() => new() { enable = true, sprite = Sprite.Create(null, default, default) };

        // hovering a stat perk opens the stat tooltip with the stat's name; with no pointer left it closes.
        [Fact]
        public void HoveringAStatOpensItsTooltip()
        {
            var errors = TestWorld.Errors();
            Base();
            Fonts();
            Profile();
            GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero = Heroes.Vylat;
            MainCamera();
            var tooltips = Screens.Tooltips();
            PowerUps(Heroes.Vylat);
            var perk = StatPerk(ExistingStats.MagicArmor);
            PlayerLoop.Step(0.02f);

            // A pointer entering the upgrade button opens the stat tooltip for that perk.
            perk.upgradeButton.OnPointerEnter(new PointerEventData(EventSystem.current));
            var tooltip = Assert.IsType<JALMEFEN.UI.Tooltip.StatTooltip>(tooltips.current);
            Assert.True(tooltip.tooltip.activeSelf);
            Assert.Equal("Magic Armor", tooltip.statName.GetComponent<TMP>().text);
            PlayerLoop.Step(0.02f);
            Assert.False(tooltip.tooltip.activeSelf);
            TestWorld.None(errors);
        }

        // the dev panel of the start's scene, by its buttons, finds talents the hero lacks, adds and levels them, raises
        // a picked stat, levels the hero up and spawns a standing dummy of a mob; a chamber cleared is counted and its
        // damage flag reset.
        [Fact]
        public void DevPanelAddsTalentsStatsAndLevels()
        {
            var errors = TestWorld.Errors();
            RunScene.BuildPersistent();
            RunScene.BuildGameplayScene(RunScene.BuildHero());
            // The panel can find two talents, and the Ghoul mob prefab is its dummy source.
            var dev = RunScreens.DevPanel(new[] { Talents.Prefab("bloodlust"), Talents.Prefab("frostbite") }, World.MobPrefab("Ghoul").gameObject);
            var chambers = RunScreens.Chambers();
            TestWorld.Start();
            var hero = Hero.Instance;

            dev.objInstance.SetActive(true);   // as the developer shows it
            // Sends a pointer click straight to the button, without the input system.
            void Press(UnityEngine.UI.Button b) => b.OnPointerClick(new PointerEventData(EventSystem.current));
            // Finds a panel button by its child name under the shown instance.
            UnityEngine.UI.Button Button(string name) => dev.objInstance.transform.Find(name).GetComponent<UnityEngine.UI.Button>();
            // "blood" matches bloodlust only, so Single finds exactly one view.
            dev.searchField.text = "blood";
            Press(Button("Search"));
            var found = dev.talentContainer.GetComponentsInChildren<DEVTalentView>().Single();
            Assert.Equal("bloodlust", found.uiTitle.text);
            dev.searchField.text = "";   // cleared: the panel then lists the hero's talents
            Press(found.addButton);
            PlayerLoop.Step(0.02f);
            Assert.Contains(hero.TalentProxy.talents, t => t.id == "bloodlust");
            var held = dev.talentContainer.GetComponentsInChildren<DEVTalentView>().Single(v => v.talent.id == "bloodlust");
            Press(held.levelUpButton);
            Assert.Equal(1, held.talent.talentLevel);

            // The dropdown index is the stat's enum value; a bonus of 10 gives armor 10.
            dev.dropdown.value = (int)ExistingStats.Armor;
            dev.attrBonus.text = "10";
            Press(Button("AddAttr"));
            Assert.Equal(10f, hero.Stats.GetFloatStat("Armor").Current);
            var level = ScarletLevel.Instance.current;
            Press(Button("LevelUP"));
            // Half a second lets the level-up complete before the level is read.
            PlayerLoop.Run(0.5f, 0.02f);
            Assert.Equal(level + 1, ScarletLevel.Instance.current);
            dev.inputField.text = "ghoul";
            Press(Button("SpawnDummy"));
            // The spawned dummy stands still: its MoveSpeed is 0.
            Assert.Equal(0f, GameObject.Find("Ghoul(Clone)").GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("MoveSpeed").Current);

            // Marks damage as taken, so the chamber clear that follows has a flag to reset.
            chambers.DamageChange();
            JALMEFEN.ActionPipelineSystem.ActionPipeline.Instance.DeclareMessage(new AlmeTro.RPG.ClearChamberAction(hero.gameObject,
                UnityEngine.Object.FindObjectOfType<Simulators.ClearSimulator>().talentActionHandler));
            Assert.Equal((1, false), (chambers.clearedChambers, chambers.tookDamage));
            TestWorld.None(errors);
        }
    }
}
