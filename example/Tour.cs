// The player's menu tour from the start: the words after the game time name what the player presses and clicks on the
// way to the run (and in it), and each step prints what the screens show. `tour` names every step.
//   language=<id>  on the first start, the language picked (English else; one the menu lacks is refused); then Play
//                  on the font menu
//   options        the main menu's Settings: the resolution's +, Apply, Back
//   hero=<Name>    the hero clicked on the character menu (Ninn else); a hero locked in the demo build or not on the
//                  menu is refused
//   powerup talents runes exchange familiars encyclopedia
//                  UI Next / Previous along the tab bar to that screen, then a buy or a pick there (and its tooltips)
//   maps           the map menu's locked map selected (its tooltip)
//   status         in the run, Escape opens the status screen (its tooltips), Back closes it
//   dev            in the run, the developers' panel: a talent searched, added and levelled, a stat bonus, a level, a dummy
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using GartaRel.Enchant;
using GartaRel.Familiars;
using GartaRel.Talents;
using GartaRel.UI;
using GartaRel.UI.PowerUp;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using ExistingStats = AlmeTro.RPG.TOSRpg.ExistingStats;

namespace GartaRel.Example
{
    public sealed class Tour
    {
        static readonly string[] TabScreens = { "powerup", "talents", "runes", "exchange", "familiars", "encyclopedia" };
        readonly string[] _words;
        readonly TextWriter _log;
        bool _statusSeen, _devSeen;
        PXButton _pointed;   // the button the pointer is over

        public Tour(string[] words, TextWriter log) => (_words, _log) = (words ?? new string[0], log);

        bool Has(string word) => _words.Contains(word) || _words.Contains("tour");
        string Value(string key, string otherwise) => _words.FirstOrDefault(w => w.StartsWith(key + "="))?.Substring(key.Length + 1) ?? otherwise;

        static ScarletSave Save => ScarletSave.Instance;
        static UIManager Ui => UIManager.Instance;
        static T Get<T>(object o, string field) => (T)World.Get(o, field);

        /// <summary>What the start found in its folders: the profile and Settings.json.</summary>
        public void Loaded()
        {
            var perks = string.Join(" ", Save.PerkStates.Select(p => $"{p.Key} {p.Value.amount}"));
            _log.WriteLine($"[start] profile: gold {Save.gold}, nightshard {Save.nightshard}, blood gem {Save.bloodgem}, shining coin {Save.shiningCoin}, perks [{perks}], familiar '{Save.currentFamiliarSelected}'; " +
                           $"settings: screen {Screen.width} x {Screen.height}, language {SettingsController.Data.language}");
        }

        /// <summary>The first scene: on the first start the language menu waits for a pick, then the font menu for Play.</summary>
        public void Language()
        {
            if (Ui.current?.ID != "language") return;
            var (id, offered) = (Value("language", "en"), UnityEngine.Object.FindObjectsOfType<LanguageViewer>());
            var viewer = offered.FirstOrDefault(v => v.langID == id);
            if (viewer == null) _log.WriteLine($"[menu] language (first start): {id} refused (not on the menu: {string.Join(" ", offered.Select(v => v.langID))})");
            viewer ??= offered.Single(v => v.langID == "en");
            _log.WriteLine($"[menu] language (first start): picks {viewer.langID}");
            Menus.Click(Get<PXButton>(viewer, "button"));
            Program.Frames(0.5f);
            if (Ui.current is FontUIController font)
            {
                _log.WriteLine($"[menu] font: {(SettingsController.Data.fontStyle == 1 ? "Pixel" : "Regular")}, Play");
                Menus.Click(Get<PXButton>(font, "play"));
            }
        }

        /// <summary>The main menu's Settings: the next resolution, Apply, and Back to the main menu.</summary>
        public void Options()
        {
            if (!Has("options")) return;
            Menus.Click(Get<PXButton>(Ui.current, "settings"));
            Program.Frames(0.5f);
            var options = SettingsController.Instance;
            var before = $"{Screen.width} x {Screen.height}";
            Menus.Click(options.resolutionSetter.plus);
            Program.Frames(0.1f);
            Menus.Click(options.apply);
            Menus.Tap(GameScenes.Keys.UI.Back);
            Program.Frames(1f);
            _log.WriteLine($"[options] resolution {before} -> {Screen.width} x {Screen.height}, applied; Back: {Ui.current?.ID}");
        }

        /// <summary>The character menu: the hero clicked, refused when locked.</summary>
        public void Hero()
        {
            var name = Value("hero", "Ninn");
            var viewers = Get<System.Collections.Generic.List<HeroViewer>>(GameScenes.Characters, "heroViewers");
            var viewer = viewers.FirstOrDefault(v => v.hero.ToString() == name);
            if (viewer != null) Menus.Click(viewer.button);
            var hero = GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero;
            _log.WriteLine($"[menu] {Ui.current?.ID}: " + (viewer == null ? $"{name} refused (not on the menu: {string.Join(" ", viewers.Select(v => v.hero))}), the hero stays {hero}"
                : $"clicks {name}: " + (hero == viewer.hero ? "picked" : $"refused ({(viewer.demoLock.activeSelf ? "locked in the demo build" : "locked")}), the hero stays {hero}")));
        }

        /// <summary>Each shop or screen named, reached along the tab bar.</summary>
        public void Shops()
        {
            foreach (var screen in TabScreens.Where(Has))
            {
                Goto(screen);
                switch (screen)
                {
                    case "powerup": PowerUp(); break;
                    case "talents": TalentShop(); break;
                    case "runes": RuneShop(); break;
                    case "exchange": Exchange(); break;
                    case "familiars": FamiliarMenu(); break;
                    case "encyclopedia": Encyclopedia(); break;
                }
            }
        }

        void Goto(string id)
        {
            var order = TabScreens.Prepend("char-selection").ToList();
            for (var i = 0; i < order.Count && Ui.current?.ID != id; i++)
            {
                Menus.Tap(order.IndexOf(Ui.current.ID) < order.IndexOf(id) ? GameScenes.Keys.UI.Next : GameScenes.Keys.UI.Previous);
                Program.Frames(0.2f);
            }
            var wallet = UnityEngine.Object.FindObjectOfType<global::CurrencyUIController>();
            _log.WriteLine($"[menu] tab bar: {Get<TextMeshProUGUI>(UnityEngine.Object.FindObjectOfType<GartaRel.UI.Tabs.MainTabController>(), "title").text}; " +
                           $"gold {wallet.goldAmount.text}, nightshard {wallet.gemAmount.text}, blood gem {wallet.bloodGem.text}");
        }

        void PowerUp()
        {
            var perk = UnityEngine.Object.FindObjectsOfType<StatUpgradeViewer>().Single(p => p.stat == ExistingStats.HP);
            Hover(perk.upgradeButton);
            var gold = Save.gold;
            Menus.Click(perk.upgradeButton);
            _log.WriteLine($"[powerup] HP perk for {perk.priceTmp.text} gold: " + (Save.gold < gold ? $"bought, {perk.rankTmp.text}" : $"refused, gold {gold}"));
            var shop = PowerUpUIController.Instance;
            var racial = shop.racials.First(r => r.works.Contains(GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero));
            EventSystem.current.SetSelectedGameObject(racial.button.gameObject);
            Menus.Tap(GameScenes.Keys.UI.ActionOne);
            _log.WriteLine($"[powerup] racial {racial.talent.id}: level {racial.talent.talentLevel}{(shop.demoLock.activeSelf ? ", locked in the demo build" : "")}");
        }

        void TalentShop()
        {
            var shop = TalentUIController.Instance;
            var viewer = shop.offensiveTalents[0];
            var (level, gold) = (viewer.set.talent.talentLevel, Save.gold);
            EventSystem.current.SetSelectedGameObject(viewer.button.gameObject);
            Menus.Tap(GameScenes.Keys.UI.ActionOne);
            _log.WriteLine($"[talents] {viewer.set.talent.id} (tier 1) level {level} -> {viewer.set.talent.talentLevel}" + (Save.gold < gold ? $" for {gold - Save.gold} gold" : $": refused, gold {gold}"));
            var tier = shop.offensiveTier[1];
            Menus.Click(tier.unlockButton);
            _log.WriteLine($"[talents] tier 2 for {tier.priceText.text} nightshards: " + (Save.currentTalentOffensiveTier >= 1 ? "unlocked" : tier.demoLock.activeSelf ? "locked in the demo build" : "refused"));
        }

        void RuneShop()
        {
            var shop = RunesUIController.Instance;
            var stock = Save.enchantStock[0];
            Menus.Click(Get<PXButton[]>(shop, "buyButtons")[0]);
            _log.WriteLine($"[runes] enchant stone for {Get<TextMeshProUGUI[]>(shop, "pricesText")[0].text} gold: " + (Save.enchantStock[0] > stock ? $"bought, stock {Save.enchantStock[0]}" : "refused"));
            var rune = Get<System.Collections.Generic.List<RuneViewer>>(shop, "inventory")[0];
            Hover(rune.button);
            if (!Save.runeSlots.Contains(Get<TalvoNo.Talent>(rune, "_talent").id)) Menus.Tap(GameScenes.Keys.UI.ActionOne);
            _log.WriteLine($"[runes] equipped: [{string.Join(" ", Save.runeSlots.Take(5).Where(r => !string.IsNullOrEmpty(r)))}]");
        }

        void Exchange()
        {
            var coins = Save.shiningCoin;
            Menus.Click(Get<PXButton>(UIManager.Instance.current, "buyButton"));
            _log.WriteLine($"[exchange] a shining coin for 25 gold: " + (Save.shiningCoin > coins ? $"bought, {Save.shiningCoin} coins" : "refused"));
        }

        void FamiliarMenu()
        {
            var viewer = UnityEngine.Object.FindObjectsOfType<FamiliarViewer>().First(v => v.gameObject.activeInHierarchy && World.Get(v, "hasEquip") is true);
            Menus.Click(Get<PXButton>(viewer, "button"));
            _log.WriteLine($"[familiars] picks {FamiliarAPI.Instance.currentFamiliarSelected} (level {FamiliarAPI.Instance.GetById(FamiliarAPI.Instance.currentFamiliarSelected)?.CurrentLevel})");
        }

        void Encyclopedia()
        {
            var book = UIManager.Instance.current;
            _log.WriteLine($"[encyclopedia] armory: {Get<TextMeshProUGUI>(book, "weaponNameTmp").text}, {Get<TextMeshProUGUI>(book, "weaponDamageTypeTmp").text}");
            Hover(Get<PXButton>(Get<InGameTalentViewer[]>(book, "talentViewers")[0], "button"));
            Hover(Get<PXButton>(Get<MasteryViewer>(book, "masteryViewer"), "button"));
            Menus.Tap(GameScenes.Keys.UI.Next2);
            _log.WriteLine($"[encyclopedia] bestiary: {Get<TextMeshProUGUI>(book, "enemyNameTmp").text}, HP {Get<TextMeshProUGUI>(book, "hpTmp").text}");
        }

        /// <summary>The map menu: the player points at a locked map.</summary>
        public void Maps()
        {
            if (Has("maps")) Hover(Get<System.Collections.Generic.List<PXButton>>(GartaRel.UI.Maps.MapUIController.Instance, "lockButtons")[1]);
        }

        /// <summary>In the run: Escape opens the status screen once; its weapon, stat, familiar, first ally and first buff show their tooltips; Back closes it.</summary>
        public void InRun()
        {
            if (Has("dev") && !_devSeen && !Ui.UIIsActive && (_statusSeen || !Has("status"))) Dev();   // after the status screen
            if (!Has("status") || _statusSeen || Time.time < 5f || Ui.UIIsActive) return;
            _statusSeen = true;
            Menus.Tap(GameScenes.Keys.Player.Escape);
            PlayerLoop.Step(0.02f);   // the viewers it made start
            var status = Ui.current;
            var stats = Get<GartaRel.UI.Menu.StatViewer[]>(status, "stats");
            _log.WriteLine($"[status] {status?.ID}: " + string.Join(", ", stats.Select(s => $"{s.stat} {s.tmp.text}")));
            Hover(Get<WeaponViewer[]>(status, "weapons")[0].button);
            Hover(stats[0].button);
            Hover(Get<PXButton>(Get<FamiliarViewer>(status, "familiarViewer"), "button"));
            foreach (var ally in Get<List<AllyViewer>>(status, "_allyViewers").Take(1)) Hover(ally.Button);   // an ally of the run (`MockSummon`)
            foreach (var buff in Get<List<BuffViewer>>(status, "_buffViewers").Take(1)) Hover(Get<PXButton>(buff, "button"));   // a buff the hero holds
            Menus.Tap(GameScenes.Keys.UI.Back);
            _log.WriteLine($"[status] Back: {(Ui.current == null ? "closed" : Ui.current.ID)}");
        }

        /// <summary>In the run: the developers' panel (DevCanvas), shown as the developer shows it (no input of the game
        /// opens it); a talent searched, added (the search cleared, the panel then lists the hero's talents) and levelled,
        /// an Armor bonus, a level and a dummy by the hero.</summary>
        void Dev()
        {
            _devSeen = true;
            var dev = UnityEngine.Object.FindObjectOfType<DevCanvas>();
            dev.objInstance.SetActive(true);
            var hero = AlmeTro.RPG.Hero.Instance;
            dev.searchField.text = "thorns";
            Press(dev, "Search");
            var found = dev.talentContainer.GetComponentsInChildren<DEVTalentView>();
            var talents = hero.TalentProxy.talents.Count;
            dev.searchField.text = "";
            Menus.Click(found[0].addButton);
            PlayerLoop.Step(0.02f);   // the rows the click cleared are gone
            var row = dev.talentContainer.GetComponentsInChildren<DEVTalentView>().First(r => r.talent.id == found[0].talent.id);
            var before = row.talent.talentLevel;
            Menus.Click(row.levelUpButton);
            _log.WriteLine($"[dev] search 'thorns': {string.Join(", ", found.Select(r => r.uiTitle.text))}; add: talents {talents} -> {hero.TalentProxy.talents.Count}; " +
                           $"level up: {row.talent.id} level {before} -> {row.talent.talentLevel}");
            var armor = hero.Stats.GetFloatStat("Armor").Current;
            (dev.dropdown.value, dev.attrBonus.text) = (dev.dropdown.options.FindIndex(o => o.text == "Armor"), "5");
            Press(dev, "AddAttr");
            var (level, mobs) = (ScarletLevel.Instance.current, UnityEngine.Object.FindObjectsOfType<JALMEFEN.Stats.Stats>());
            Press(dev, "LevelUP");
            PlayerLoop.Step(0.02f);   // the level counts its XP on the hero's next frame
            Press(dev, "SpawnDummy");
            var dummy = UnityEngine.Object.FindObjectsOfType<JALMEFEN.Stats.Stats>().Except(mobs).Single();
            _log.WriteLine($"[dev] Armor {armor} -> {hero.Stats.GetFloatStat("Armor").Current}; level {level} -> {ScarletLevel.Instance.current}; dummy {dummy.name} " +
                           $"{Vector2.Distance(dummy.transform.position, hero.transform.position):0.0} m away, move speed {dummy.GetFloatStat("MoveSpeed").Current}");
            dev.objInstance.SetActive(false);
        }

        static void Press(DevCanvas dev, string button) => Menus.Click(dev.objInstance.transform.Find(button));

        /// <summary>The pointer over a button, and the tooltip it opens. It leaves the last button first: on the next frame
        /// the tooltip manager, its pointer over nothing, closes that one's tooltip.</summary>
        void Hover(PXButton button)
        {
            if (TooltipManager.Instance.current != null)
            {
                _pointed?.OnPointerExit(new PointerEventData(EventSystem.current));
                PlayerLoop.Step(0.02f);
            }
            EventSystem.current.SetSelectedGameObject(null);
            (_pointed = button).OnPointerEnter(new PointerEventData(EventSystem.current));
            var tooltip = TooltipManager.Instance.current;
            if (tooltip != null)
                _log.WriteLine($"[tooltip] {tooltip.id}: {string.Join(" / ", tooltip.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t != ""))}");
        }
    }
}
