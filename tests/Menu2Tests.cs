/*
 * Runs the status screen, the encyclopedia and the translation queue the way the game starts them.
 * Each test builds its scenes with the shared helpers, steps PlayerLoop by fixed deltas, drives
 * input by taps and clicks where it needs them, and reads private fields by name through
 * World.Get. Every test opens with TestWorld.Errors and ends with TestWorld.None on the same
 * watcher, so any error logged in between fails it. Dispose puts HOME and the streaming-assets
 * path back after the base cleanup, so the next test does not inherit them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GartaRel.Talents;
using GartaRel.UI;
using JALMEFEN.Input;
using JALMEFEN.Language;
using JALMEFEN.UI;
using TalvoNo;
using UnityEngine;
using UnityEngine.UI;
using AlmeTro.Talents;
using Xunit;
using static GartaRel.Example.Menus;
using ExistingStats = AlmeTro.RPG.TOSRpg.ExistingStats;
using TMP = TMPro.TextMeshProUGUI;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // The status screen, the encyclopedia and translation of new texts: each started where the game starts it.
    public class Menu2Tests : WorldTest, IDisposable
    {
        /// <summary>
        /// Read when the instance is built, and xUnit builds one instance per test, so this holds
        /// HOME as it was before the test ran.
        /// </summary>
        readonly string _home = Environment.GetEnvironmentVariable("HOME");

        /// <summary>
        /// Declared with new, and the class lists IDisposable again, so disposal through the
        /// interface reaches this method; it runs the base cleanup before restoring the values.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Environment.SetEnvironmentVariable("HOME", _home);
            // Cleared so a folder set by TestWorld.StreamingAssets in one test does not reach the
            // next.
            Application.streamingAssetsPath = null;
        }

        /// <summary>
        /// Reads a field by name and casts it; if T does not match the field's value, the cast
        /// throws InvalidCastException and the test fails.
        /// </summary>
        static T Get<T>(object o, string field) => (T)World.Get(o, field);
        static string Shown(object o, string field) => Get<TMP>(o, field).text;

        // Escape in a run opens the status screen: the hero's stats, buffs and debuffs, weapons, passive and tier talents.
        [Fact]
        public void EscapeOpensTheStatusScreenWithTheHerosStatsBuffsAndTalents()
        {
            // Watched to the end of the test by TestWorld.None(errors).
            var errors = TestWorld.Errors();
            var save = RunScene.BuildPersistent();
            save.SetSelectedCharacterPassive(Heroes.Ninn, "ninn-p1");
            save.SelectTalent("fury", true, 0);
            var passive = Talents.Prefab("ninn-p1");
            (passive.handlePassiveLoad, passive.owners) = (true, Heroes.Ninn);
            var (blessing, curse) = (Talents.Prefab("blessing"), Talents.Prefab("curse"));
            (blessing.showAsBuff, curse.showAsBuff, curse.isMaleficentEffect) = (true, true, true);
            var kit = RunScene.Kit("kit", passive, RunScene.Weapon("dagger"), blessing, curse);
            // The inspector callback adds the fury prefab to ExportTalent's list, the same talent
            // picked into tier slot 0 above.
            RunScene.BuildGameplayScene(RunScene.BuildHero(starterKit: kit), inspector: _ => ExportTalent.Instance.talents.Add(Talents.Prefab("fury")));
            Scene<GartaRel.ScarletSummonManager>("Summons");
            var status = Screens.Status(ExistingStats.HP, ExistingStats.PhysicalPower, ExistingStats.Gathering, ExistingStats.SummonLimit);
            TestWorld.Start();
            // 30 damage on a hero whose row reads out of 100 gives 100 − 30 = 70, shown as
            // "70/100".
            AlmeTro.RPG.Hero.Instance.Health.DirectDamage(30f);

            Tap(PXInputManager.Input.Player.Escape);
            Assert.Same(status, UIManager.Instance.current);
            Assert.False(Get<GameObject>(status, "inGame").activeSelf);
            Assert.Equal(new[] { "70/100", "10%", "3m", "0/3" }, Get<GartaRel.UI.Menu.StatViewer[]>(status, "stats").Select(s => s.tmp.text));
            var buffs = Get<Transform>(status, "buffContainer").GetComponentsInChildren<BuffViewer>();
            Assert.Equal(new[] { "blessing", "curse" }, buffs.Select(b => b.talent.id));
            Assert.Same(Get<Sprite>(buffs[1], "debuffBg"), Get<Image>(buffs[1], "bg").sprite);
            // The kit carries one weapon, the dagger, so only the first slot is interactable.
            Assert.Equal(new[] { true, false }, Get<WeaponViewer[]>(status, "weapons").Select(w => w.button.interactable));
            var talents = Get<List<TalentStatusViewer>>(status, "talents").Prepend(Get<TalentStatusViewer>(status, "passive"));
            Assert.Equal(new[] { true, true, false }, talents.Select(t => Get<Image>(t, "icon").enabled));   // passive, fury, empty
            Tap(PXInputManager.Input.UI.Back);
            Assert.DoesNotContain(Get<WeaponViewer[]>(status, "weapons"), w => w.isActiveAndEnabled);   // they go with its panel
            TestWorld.None(errors);
        }

        // the encyclopedia shows the first weapon; a fusion shows its parts and both classes' talents; the bestiary
        // tab shows an enemy's stats and hides the biomes not unlocked.
        [Fact]
        public void EncyclopediaShowsWeaponsTheirFusionPartsAndUnlockedEnemies()
        {
            var errors = TestWorld.Errors();
            Base(); Fonts(); Scene<ScarletSave>("ScarletSave"); Scale();
            Talent Weapon(string id, TalentSubtype type, TalentType kind = TalentType.Weapon)
            {
                var t = Talents.Prefab(id, type: kind);
                (t.talentSubType, t.description) = (type, id + " hits");
                return t;
            }
            var (smith, alchemist) = (TalentSubtype.Smith, TalentSubtype.Alchemist);
            var (sword, flask) = (Weapon("sword", smith), Weapon("flask", alchemist));
            var fusion = Weapon("spellblade", smith, TalentType.Fusion);
            (fusion.talentExtraType, fusion.fusionItem1, fusion.fusionItem2) = (alchemist, sword, flask);
            var mob = World.MobPrefab("ghoul", hp: 120f);
            var rpg = mob.GetComponent<AlmeTro.RPG.TOSRpg>();
            (rpg.armor, rpg.moveSpeed) = (4f, 1.5f);
            var book = Screens.Encyclopedia(new[]
            {
                new WeaponGroup { type = smith, weapons = new[] { sword, fusion }, mastery = Screens.Mastery(smith), talents = new[] { Weapon("anvil", smith) } },
                new WeaponGroup { type = alchemist, weapons = new[] { flask }, mastery = Screens.Mastery(alchemist), talents = new[] { Weapon("brew", alchemist), Weapon("fumes", alchemist) } },
            }, new[] { new BiomeGroup { biomeId = "nightpine", enemies = new[] { mob } }, new BiomeGroup { biomeId = "ocean", enemies = new Enemy[0] } });
            PlayerLoop.Run(0.1f, 0.02f);   // the UIs' Start waits its frames

            UIManager.Instance.Open("encyclopedia");
            // Sword is the first weapon of the first group, so it is shown on open; the second
            // level text holds its description.
            Assert.Equal(("sword", "Physical Damage", "sword hits"), (Shown(book, "weaponNameTmp"), Shown(book, "weaponDamageTypeTmp"), Get<TMP[]>(book, "weaponLevelTmps")[1].text));
            Assert.False(Get<GameObject>(book, "fusionContainer").activeSelf);
            // Clicks the armory viewer whose talent is the given weapon; Single throws if no
            // viewer or more than one matches.
            void Pick(Talent weapon) => Click(Get<PXButton>(UnityEngine.Object.FindObjectsOfType<WeaponArmoryViewer>().Single(v => v.talent == weapon), "button"));
            Pick(fusion);
            Assert.True(Get<GameObject>(book, "fusionContainer").activeSelf && Get<GameObject>(book, "talentGroupSubType").activeSelf);
            Assert.Equal(new[] { "sword", "flask" }, Get<FusionViewer[]>(book, "fusionViewers").Select(f => f.weaponName.text));
            Assert.Equal(new[] { "brew", "fumes" }, Get<InGameTalentViewer[]>(book, "subTalentViewers").Select(v => v.talent.id));
            Pick(flask);
            Assert.True(Get<InGameTalentViewer[]>(book, "talentViewers").All(v => v.gameObject.activeSelf));

            // Next2 switches to the bestiary tab, which is groups[1].
            Tap(PXInputManager.Input.UI.Next2);
            Assert.True(Get<GameObject[]>(book, "groups")[1].activeSelf);
            // The ghoul's prefab values: 120 HP and armor 4 show as set, while moveSpeed 1.5 shows
            // as "3".
            Assert.Equal(("120", "4", "3"), (Shown(book, "hpTmp"), Shown(book, "armorTmp"), Shown(book, "speedTmp")));
            Assert.False(Get<BiomeGroup[]>(book, "enemyData")[1].button.gameObject.activeSelf);
            TestWorld.None(errors);
        }

        // IntlInstance.Add queues a new text; OpenAI's chat (the default) or Google's translate fill in the other
        // languages, and their files hold it on the next start.
        [Fact]
        public void AddedTextIsTranslatedByChatOrGoogleAndSaved()
        {
            var errors = TestWorld.Errors();
            TestWorld.StreamingAssets(Folders());
            TestWorld.Language("pt-BR", "Português");
            // Writes an IntlData holding the token into an unencrypted Token.json in the same
            // folder as the settings file.
            ES3.Save("Token", new IntlData { token = "sk-test" }, Path.Combine(Path.GetDirectoryName(TestWorld.SettingsFile), "Token.json"), new ES3Settings(ES3.EncryptionType.None));
            using var chat = new OpenAIServer.ChatServer();
            using var google = new GoogleTranslate.TranslateServer();
            (Intl.apiUrlFormat, Intl.googleUrl, Intl.chat) = (chat.UrlFormat, google.Url, null);   // a new game process: no chat yet
            var intl = Scene<IntlInstance>("Intl");

            intl.Add("greeting", "Hello {name}");
            intl.Add("well-done", "Well done.", false);
            // Polls until both queues are idle, stepping the loop once for every 5 ms sleep and
            // giving up after 20 s of wall time; on a timeout the asserts fail instead of the test
            // hanging.
            for (var end = DateTime.Now.AddSeconds(20); (intl.gptRunning || intl.translatorRunning) && DateTime.Now < end; Thread.Sleep(5))
                PlayerLoop.Step(0.02f);
            // Init is run again so the checks read the language data loaded at a new start.
            Intl.Init();
            var pt = Intl.languages.Single(l => l.id == "pt-BR");
            Assert.Equal(("[Português] Hello {name}", true), (pt.data["greeting"].text, pt.data["greeting"].auto));
            Assert.Equal("[pt-BR] Well done.", pt.data["well-done"].text);
            // The main language keeps the source text unchanged.
            Assert.Equal("Hello {name}", Intl.MainLanguage.data["greeting"].text);
            TestWorld.None(errors);
        }
    }
}
