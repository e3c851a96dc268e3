// Builders for the menu jobs: UI objects held as a scene holds them (serialized fields never null, strings "",
// built inactive, set as the inspector would, then activated), the persistent menu objects, and clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dravirel.UI.Structures;
using JALMEFEN.Input;
using JALMEFEN.Language;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GartaRel.Example
{
    public static class Menus
    {
        // Each test is a new game process: the language's static listeners (FontManager, setters) go with the world,
        // and the main menu opens as for the first time.
        static Menus() => PlayerLoop.AddReset(() =>
        {
            typeof(Intl).GetField(nameof(Intl.OnLanguageChange), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(MenuUIController).GetField("_first", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            typeof(MenuUIController).GetField("_jump", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            MenuUIController.Restart = false;
        });

        // The save folders under `root`: Application.persistentDataPath (profile) and HOME/Documents (Settings.json), so
        // each start with the same root loads what the last one saved; no root: fresh folders (a new player). Returns the root.
        public static string Folders(string root = null)
        {
            root ??= Path.Combine(Path.GetTempPath(), "menus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "home", "Documents"));
            Application.persistentDataPath = Path.Combine(root, "save");
            Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "home"));
            return root;
        }

        // A scene object: built inactive, its serialized fields as the inspector holds them, `inspector` applied, then activated.
        public static T Scene<T>(string name, Action<T> inspector = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent);
            var c = go.AddComponent<T>();
            Fill(c, 0);
            inspector?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        // A UI of UIManager: its id and the panel it shows.
        public static T Ui<T>(string id, Action<T> inspector = null) where T : UIController => Scene<T>(id, ui =>
        {
            var panel = new GameObject(id + "-panel");
            panel.transform.SetParent(ui.transform);
            panel.SetActive(false);
            World.Set(ui, "id", id);
            World.Set(ui, "obj", panel);
            World.Set(ui, "canvasGroup", ui.GetComponent<CanvasGroup>());
            inspector?.Invoke(ui);
        });

        public static TMP_FontAsset Pixel, Regular, Japanese, Korean, Chinese;

        public static TextMeshProUGUI Text(string name = "text", Transform parent = null) =>
            Scene<TextMeshProUGUI>(name, t => t.font = Pixel == null ? Pixel = Font("Pixel") : Pixel, parent);

        // A text translated by key (its key and fallback as the inspector leaves them: "").
        public static PXIntlText IntlText(string name, Transform parent = null)
        {
            var text = Text(name, parent);
            text.gameObject.SetActive(false);
            var intl = text.gameObject.AddComponent<PXIntlText>();
            Fill(intl, 0);
            text.gameObject.SetActive(true);
            return intl;
        }

        // The font manager with a font (its default and outlined materials) per script.
        public static FontManager Fonts() => Scene<FontManager>("Fonts", f =>
        {
            if (Pixel == null) Pixel = Font("Pixel");
            (Regular, Japanese, Korean, Chinese) = (Font("Regular"), Font("Japanese"), Font("Korean"), Font("Chinese"));
            foreach (var (field, font) in new[] { ("globalPixelArt", Pixel), ("globalRegular", Regular), ("jp", Japanese), ("kr", Korean), ("cn", Chinese) })
            {
                var asset = World.Get(f, field);
                asset.GetType().GetField("font").SetValue(asset, font);
                asset.GetType().GetField("defaultMaterial").SetValue(asset, font.material);
                asset.GetType().GetField("outlinedMaterial").SetValue(asset, new Material((Shader)null) { name = font.name + " Outline" });
            }
        });

        public static TMP_FontAsset Font(string name)
        {
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            font.name = name;
            font.material = new Material((Shader)null) { name = name + " SDF" };
            return font;
        }

        public static PXButton Button(string name = "button", Transform parent = null) => Scene<PXButton>(name, null, parent);
        public static Image Image(string name = "image") => Scene<Image>(name);
        public static GameObject Go(string name, bool active = false) { var g = new GameObject(name); g.SetActive(active); return g; }

        // The scene's main camera (tag MainCamera); in the gameplay scene under the rig that follows the hero.
        public static Camera MainCamera(Transform rig = null)
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            if (rig != null) camera.transform.SetParent(rig, false);
            return camera.GetComponent<Camera>();
        }

        public static Slider Slider(string name, float value = 1f) => Scene<Slider>(name, s => s.SetValueWithoutNotify(value));

        // A +/- picker with options 0..count-1.
        public static PXSetter Setter(string name, int count) => Scene<PXSetter>(name, s =>
        {
            s.container = s.transform;
            s.text = Text(name + "-option", s.transform);
            s.plus = Button(name + "+", s.transform);
            s.minus = Button(name + "-", s.transform);
            for (var i = 0; i < count; i++) s.options.Add(new SetterOption(i, false, i.ToString()));
        });

        // A key tapped for one frame.
        public static void Tap(InputAction action)
        {
            action.Press();
            PlayerLoop.Step(0.02f);
            action.Release();
        }

        // A left click on a button (a PXButton or a Button), as the EventSystem sends it (an exception its handler throws is logged).
        public static void Click(Component button) =>
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }, ExecuteEvents.pointerClickHandler);

        // The persistent objects the menus lean on: language, input, cursor, event system, UI manager, settings.
        public static SettingsController Base()
        {
            Scene<IntlInstance>("Intl");
            PXInputManager.Input = null; // a new game process
            Scene<PXInputManager>("Input", i => i.gameObject.AddComponent<PlayerInput>());
            Scene<UniversalCursor>("Cursor", c => (c.cursorPrefab, c.canvas, c.acceleration) = (Crosshair(), Scene<Canvas>("Canvas"), 1f));
            Scene<EventSystem>("EventSystem");
            Scene<UIManager>("UI");
            return Settings();
        }

        // The gamepad cursor's prefab: an image with its two tips and the sensor that finds what it hovers.
        static GameObject Crosshair()
        {
            var crosshair = PlayerLoop.CreatePrefab("Crosshair", typeof(RectTransform), typeof(Image), typeof(SensorToolkit.RangeSensor2D));
            foreach (var tip in new[] { "vertical", "horizontal" }) new GameObject(tip, typeof(Image)).transform.SetParent(crosshair.transform);
            return crosshair;
        }

        // The settings menu ("options") with every option as the inspector wires it; Back returns to the main menu.
        // This is the demo build: its locks hold.
        public static SettingsController Settings() => Ui<SettingsController>("options", s =>
        {
            s.demo = true;
            World.Set(s, "hasBack", true);
            World.Set(s, "back", "main");
            s.mixer = new AudioMixer();
            s.apply = Button("apply");
            s.autoAimSetter = Setter("autoAim", 2); s.autoAttackSetter = Setter("autoAttack", 2);
            s.fontStyleSetter = Setter("fontStyle", 2); s.buttonStyleSetter = Setter("buttonStyle", 3);
            s.screenShakeSetter = Setter("screenShake", 2); s.damageMeterSetter = Setter("damageMeter", 2);
            s.showHealingSetter = Setter("showHealing", 2); s.autoLevelSetter = Setter("autoLevel", 2);
            s.enemyOverlaySetter = Setter("enemyOverlay", 2); s.mouseCursorSetter = Setter("mouseCursor", 2);
            s.aimCursorSetter = Setter("aimCursor", 2); s.displayModeSetter = Setter("displayMode", 4);
            s.resolutionSetter = Setter("resolution", 1); s.refreshRateSetter = Setter("refreshRate", 1);
            s.vsyncSetter = Setter("vsync", 2); s.languageSetter = Setter("language", 11);
            s.cursors = new List<Texture2D> { new Texture2D(8, 8), new Texture2D(8, 8) };
            s.aimCursors = new List<Sprite> { Sprite.Create(null, default, default), Sprite.Create(null, default, default) };
            s.cursorExample = Image("cursorExample");
            s.cursorSense = Slider("cursorSense");
            s.bloomAmount = Slider("bloom", 0f);
            s.bloomAmount.maxValue = 20f;
            s.master = Slider("master"); s.soundEffects = Slider("sfx"); s.music = Slider("music");
            s.ui = Slider("ui"); s.ambient = Slider("ambient");
        });

        // ---- character menu ----

        public static AnimationCurve Flat(float v) => new AnimationCurve(new Keyframe(0f, v), new Keyframe(10f, v));
        static Sprite NewSprite() => Sprite.Create(null, default, default);
        static List<Sprite> Sprites(int n) => Enumerable.Range(0, n).Select(_ => NewSprite()).ToList();

        // A talent card (PassiveViewer, GlyphViewer): background, icon, level images, fade and button.
        public static T Card<T>(string name) where T : Component => Scene<T>(name, v =>
        {
            foreach (var f in new[] { "normal", "equipped", "blocked" }) World.Set(v, f, NewSprite());
            World.Set(v, "levelSprites", Sprites(6));
            World.Set(v, "levelSpritesSelected", Sprites(6));
            foreach (var f in new[] { "bg", "icon", "level" }) World.Set(v, f, Image(name + "-" + f));
            World.Set(v, "fade", v.gameObject.AddComponent<CanvasGroup>());
            World.Set(v, "button", Button(name + "-button", v.transform));
        });

        // The heroes' talents: per hero a weapon, an ultimate and two passives with two glyphs each; every price 5.
        public static CharacterDatabase Characters(params Heroes[] heroes) => Scene<CharacterDatabase>("Characters", db =>
        {
            World.Set(db, "talents", heroes.Select(h => new TalentSet
            {
                hero = h, weapon = Talents.Prefab(h + "-weapon"), ultimate = Talents.Prefab(h + "-ult"),
                set = new[] { "-p1", "-p2" }.Select(p => new PassiveSet
                {
                    talent = Talents.Prefab(h + p),
                    glyph = new List<TalvoNo.Talent> { Talents.Prefab(h + p + "-g1"), Talents.Prefab(h + p + "-g2") },
                }).ToList(),
            }).ToList());
            foreach (var f in new[] { "ultimatePrice", "passivePrice", "glyphPrice" }) World.Set(db, f, Flat(5f));
        });

        // The heroes unlocked by play, each by the trigger of its unlockable (sent by the game); the demo build locks them.
        public static readonly Dictionary<Heroes, string> HeroUnlocks = new()
            { [Heroes.Lance] = "unlock-lance", [Heroes.Rhys] = "unlock-rhys", [Heroes.Allure] = "unlock-allure", [Heroes.Maeve] = "unlock-maeve" };

        // The character menu ("char-selection") with a hero viewer per hero, holding its unlock as the inspector does.
        public static GartaRel.UI.Controllers.CharSelectionUIController CharacterMenu(params Heroes[] heroes) =>
            Ui<GartaRel.UI.Controllers.CharSelectionUIController>("char-selection", m =>
            {
                foreach (var f in new[] { "heroIcon", "weaponIcon", "weaponDamageType" }) World.Set(m, f, Image(f));
                foreach (var f in new[] { "weaponName", "weaponType", "weaponDescription", "ultimateName", "ultimateDescription", "ultimateCost",
                             "passiveName", "passiveDescription", "passiveCost", "glyphName", "glyphDescription", "glyphCost" })
                    World.Set(m, f, Text(f));
                World.Set(m, "ultimate", Card<GartaRel.Talents.PassiveViewer>("ultimate"));
                World.Set(m, "passives", new List<GartaRel.Talents.PassiveViewer> { Card<GartaRel.Talents.PassiveViewer>("passive1"), Card<GartaRel.Talents.PassiveViewer>("passive2") });
                World.Set(m, "glyphs", new List<GartaRel.Talents.GlyphViewer> { Card<GartaRel.Talents.GlyphViewer>("glyph1"), Card<GartaRel.Talents.GlyphViewer>("glyph2") });
                World.Set(m, "heroViewers", heroes.Select(h => Scene<HeroViewer>(h.ToString(), v =>
                {
                    v.hero = h; v.button = Button(h + "-button", v.transform); v.locked = Go("locked"); v.demoLock = Go("demoLock");
                    if (HeroUnlocks.TryGetValue(h, out var trigger)) (v.unlock.enable, v.unlock.text) = (true, trigger);
                })).ToList());
                World.Set(m, "heroSelector", Enumerable.Range(0, 8).Select(i => Go("selector" + i)).ToList());
                World.Set(m, "heroIcons", Sprites(8));
                World.Set(m, "physicTypeBg", NewSprite());
                World.Set(m, "magicTypeBg", NewSprite());
            });

        // ---- map menu ----

        public static AnimationCurve Rising(float perLevel) => new AnimationCurve(new Keyframe(1f, perLevel, perLevel, perLevel), new Keyframe(11f, 11f * perLevel, perLevel, perLevel));

        // The run's scale: rewards +10 % and enemy damage +5 % per corruption level.
        public static ScarletScale Scale() => Scene<ScarletScale>("Scale", s =>
        {
            foreach (var f in new[] { "xpScale", "goldScale", "nightshardScale" }) World.Set(s, f, Rising(10f));
            s.Common.damageScale = Rising(5f);
        });

        // The map menu ("maps") with its five maps and eleven corruption levels.
        public static GartaRel.UI.Maps.MapUIController MapMenu() => Ui<GartaRel.UI.Maps.MapUIController>("maps", m =>
        {
            World.Set(m, "mapButtons", Enumerable.Range(0, 5).Select(i => Button("map" + i)).ToList());
            World.Set(m, "lockButtons", Enumerable.Range(0, 5).Select(i => Button("lock" + i)).ToList());
            World.Set(m, "mapSelectors", Enumerable.Range(0, 5).Select(i => Go("selector" + i)).ToList());
            World.Set(m, "corruptionText", Enumerable.Range(0, 11).Select(i => Text("corruption" + i)).ToList());
            World.Set(m, "lockers", Enumerable.Range(0, 11).Select(i => Go("locker" + i)).ToList());
            World.Set(m, "mobs", Enumerable.Range(0, 9).Select(i => Go("mob" + i)).ToList());
            foreach (var f in new[] { "curseContainer", "recordContainer", "mobContainer", "demoLock" }) World.Set(m, f, Go(f));
            foreach (var f in new[] { "recordTMP", "goldAmount", "xpAmount", "gemAmount", "enemyAmount" }) World.Set(m, f, Text(f));
            World.Set(m, "bannerContainer", new GameObject("banner").AddComponent<RectTransform>());
            var slider = Slider("corruption", 1f);
            (slider.minValue, slider.maxValue) = (1f, 11f);
            World.Set(m, "corruptionSlider", slider);
            World.Set(m, "playButton", Button("play"));
        });

        // ---- meta shops ----

        // The power-up shop ("powerup"): a racial per hero with two glyphs, stat perks priced 10 gold (HP +10 a rank),
        // racial and glyph levels 5 nightshards.
        public static GartaRel.UI.PowerUp.PowerUpUIController PowerUps(params Heroes[] heroes) => Ui<GartaRel.UI.PowerUp.PowerUpUIController>("powerup", p =>
        {
            p.statPrices = Flat(10f);
            p.racialPrices = p.glyphPrice = Flat(5f);
            foreach (var f in typeof(GartaRel.UI.PowerUp.PowerUpUIController).GetFields().Where(f => f.FieldType == typeof(AnimationCurve) && f.GetValue(p) == null && !f.IsStatic))
                f.SetValue(p, Rising(1f));
            p.magicArmor = Rising(2f);
            p.hp = Rising(10f);
            p.demoLock = Go("demoLock");
            foreach (var f in new[] { "racialName", "racialDescription", "racialPrice", "glyphName", "glyphDescription", "glyphCost" }) World.Set(p, f, Text(f));
            p.worksWith = Enumerable.Range(0, 8).Select(i => Go("works" + i)).ToList();
            p.glyphs = new List<GartaRel.Talents.GlyphViewer> { Card<GartaRel.Talents.GlyphViewer>("glyph1"), Card<GartaRel.Talents.GlyphViewer>("glyph2") };
            p.racials = heroes.Select(hero => Scene<GartaRel.UI.PowerUp.RacialViewer>(hero + "-racial", r =>
            {
                r.works = new List<Heroes> { hero };
                r.talent = Talents.Prefab(hero + "-racial");
                r.glyphs = new List<TalvoNo.Talent> { Talents.Prefab(hero + "-glyph1"), Talents.Prefab(hero + "-glyph2") };
                r.level = Image("racial-level");
                r.levelSprites = Sprites(6);
                r.button = Button("racial-button", r.transform);
            })).ToList();
        });

        // The stat perks of the power-up shop: the stats its curves cover.
        public static readonly AlmeTro.RPG.TOSRpg.ExistingStats[] PerkStats = Enum.GetValues<AlmeTro.RPG.TOSRpg.ExistingStats>()
            .Where(s => s <= AlmeTro.RPG.TOSRpg.ExistingStats.Greed).ToArray();

        public static GartaRel.UI.PowerUp.StatUpgradeViewer StatPerk(AlmeTro.RPG.TOSRpg.ExistingStats stat) => Scene<GartaRel.UI.PowerUp.StatUpgradeViewer>(stat.ToString(), v =>
        {
            v.stat = stat;
            v.rankTmp = Text("rank");
            v.priceTmp = Text("price");
            v.rankImage = Image("rankImage");
            v.upgradeButton = Button("upgrade", v.transform);
            v.rankSprites = Sprites(6);
        });

        // ---- in-run HUD ----

        public static PXJuicyBar Bar(string name) => Scene<PXJuicyBar>(name, b =>
        {
            World.Set(b, "mainProgressBar", Image(name + "-main"));
            World.Set(b, "bgProgressBar", Image(name + "-bg"));
        });

        // ---- results ----

        // The results screen ("results") of the gameplay scene, with its stat row and unlockable card prefabs.
        public static GartaRel.Results.ResultsUIController Results() => Ui<GartaRel.Results.ResultsUIController>("results", r =>
        {
            var row = PlayerLoop.CreatePrefab("StatRow", typeof(GameplayStatsViewer)).GetComponent<GameplayStatsViewer>();
            foreach (var f in new[] { "id", "value" }) World.Set(row, f, Child<TextMeshProUGUI>(row, f));
            foreach (var f in new[] { "bar", "bgBar" }) World.Set(row, f, Child<Image>(row, f));
            r.statsPrefab = row;
            var card = PlayerLoop.CreatePrefab("UnlockableCard", typeof(GartaRel.Unlockables.UnlockableGOViewer)).GetComponent<GartaRel.Unlockables.UnlockableGOViewer>();
            foreach (var f in new[] { "title", "description" }) World.Set(card, f, Child<TextMeshProUGUI>(card, f));
            World.Set(r, "unlockableViewer", card);
            World.Set(r, "unlockableParent", new GameObject("unlockables").AddComponent<RectTransform>());
            foreach (var f in new[] { "damageStatsContainer", "healingStatsContainer", "protectionStatsContainer", "victory", "defeat" }) World.Set(r, f, Go(f, true));
            foreach (var f in new[] { "mapNameTMP", "corruptionTMP", "chestsCollectedText", "enemiesSlayedText", "elitesSlayedText", "bossesSlayedText",
                         "goldText", "darkGemText", "bloodGemText", "rerollText", "missionText" }) World.Set(r, f, Text(f));
            var time = IntlText("time", ((GameObject)World.Get(r, "obj")).transform);   // on the panel: it starts when the results open
            (time.key, time.fallback) = ("time", "Time");
            World.Set(r, "timeText", time);
            World.Set(r, "menu", Button("menu"));
            World.Set(r, "restart", Button("restart"));
        });

        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            var c = go.AddComponent<T>();
            if (c is TextMeshProUGUI t) t.font = Pixel == null ? Pixel = Font("Pixel") : Pixel;
            return c;
        }

        // ---- main menu ----

        public static MenuUIController MainMenu() => Ui<MenuUIController>("main", m =>
        {
            foreach (var f in new[] { "start", "settings", "exit" }) World.Set(m, f, Button(f));
            World.Set(m, "version", Text("version"));
            foreach (var f in new[] { "containerFront", "containerBack", "blockButtons" }) World.Set(m, f, Go(f, true));
            var volume = m.gameObject.AddComponent<UnityEngine.Rendering.Volume>();
            volume.sharedProfile = ScriptableObject.CreateInstance<UnityEngine.Rendering.VolumeProfile>();
            volume.sharedProfile.Add<UnityEngine.Rendering.Universal.ColorAdjustments>();
            World.Set(m, "volume", volume);
            foreach (var f in new[] { "bgImage", "doorImage" }) World.Set(m, f, Image(f));
            World.Set(m, "castleContainer", new GameObject("castle").AddComponent<RectTransform>());
            foreach (var f in new[] { "menuFade", "castleFade", "overlayFade" }) World.Set(m, f, Go(f, true).AddComponent<CanvasGroup>());
            World.Set(m, "castleAnimator", m.gameObject.AddComponent<Animator>());
            World.Set(m, "batPrefab", PlayerLoop.CreatePrefab("Bat", typeof(RectTransform), typeof(Rigidbody2D), typeof(MenuBat)).GetComponent<MenuBat>());
        });

        // The screens of the main menu's tab bar, in its order: each is on the tab "main" under its title, UI Next and
        // Previous go to the screens beside it and Back returns to the main menu.
        public static string[] TabBar(params (UIController ui, string title)[] screens)
        {
            for (var i = 0; i < screens.Length; i++)
            {
                var ui = screens[i].ui;
                World.Set(ui, "tab", "main");
                World.Set(ui, "fallback", screens[i].title);
                World.Set(ui, "next", i + 1 < screens.Length ? screens[i + 1].ui.ID : "");
                World.Set(ui, "previous", i > 0 ? screens[i - 1].ui.ID : "");
                World.Set(ui, "hasBack", true);
                World.Set(ui, "back", "main");
            }
            return screens.Select(s => s.ui.ID).ToArray();
        }

        // ---- unlockables ----

        // The triggers the game sends when something is earned (a time survived, a hero, a weapon, a boss slain...).
        public static readonly string[] Triggers = new[]
        {
            "unlock-2m", "unlock-5m", "unlock-12m", "unlock-15m", "unlock-24m", "unlock-24m-diablo", "unlock-against-time", "unlock_tower10",
            "unlock_reroll", "unlock_banish", "unlock_health_powerup", "unlock_physicalpower_powerup", "unlock_magicpower_powerup",
            "unlock-hellfirestaff", "unlock-glacialstaff", "unlock-frostscythe", "unlock-slain-we-on-nv", "unlock-slain-we-on-pl",
            "unlock-slain-we-on-oc", "unlock-samba-dancer", "unlock-dance-teacher", "unlock-familiar-mastery-wisp",
        }.Concat(HeroUnlocks.Values).Concat(Enum.GetNames<Heroes>().Select(h => "unlock-mastery-" + h.ToLowerInvariant())).ToArray();

        // The persistent unlockable database: an unlockable prefab per trigger, unlocked by one message.
        public static UnlockableDatabase Unlockables() => Scene<UnlockableDatabase>("Unlockables", d => d.unlockables.AddRange(Triggers.Select(trigger =>
            Unlockable(trigger, trigger.Substring(7).Replace('-', ' ').Replace('_', ' ')))));

        // An unlockable prefab counting the messages named `trigger`, unlocked by one unless set otherwise.
        public static ScarletUnlockable Unlockable(string trigger, string title)
        {
            var u = PlayerLoop.CreatePrefab(trigger, typeof(ScarletUnlockable)).GetComponent<ScarletUnlockable>();
            (u.triggerName, u.defaultTitle, u.defaultDescription) = (trigger, title, "");
            return u;
        }

        // ---- smuggler ----

        public static GartaRel.UI.DealViewer Deal(string name) => Scene<GartaRel.UI.DealViewer>(name, d =>
        {
            World.Set(d, "soldOut", Go("soldOut"));
            foreach (var f in new[] { "icon", "levelBar", "nextLevelBar" }) World.Set(d, f, Image(f));
            foreach (var f in new[] { "nameTmp", "descriptionTmp", "price", "levelTmp" }) World.Set(d, f, Text(f));
            World.Set(d, "button", Button(name + "-button", d.transform));
        });

        // ---- serialized fields as Unity holds them: lists, events and [Serializable] classes exist, strings are "" ----
        static void Fill(object o, int depth)
        {
            if (o == null || depth > 3) return;
            for (var t = o.GetType(); t != null && t.Assembly.GetName().Name == "Assembly-CSharp"; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(o);
                    if (ft == typeof(string)) { if (v == null) f.SetValue(o, ""); continue; }
                    if (typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft) || ft.IsPrimitive || ft.IsEnum) continue;
                    bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
                    if (v == null)
                    {
                        if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsAbstract || !(list || ft.IsSerializable || typeof(UnityEventBase).IsAssignableFrom(ft))) continue;
                        else try { v = Activator.CreateInstance(ft, true); } catch (MissingMethodException) { continue; }
                        f.SetValue(o, v);
                    }
                    if (ft.Assembly.GetName().Name != "Assembly-CSharp" || v is IEnumerable) continue;
                    Fill(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(o, v);
                }
            }
        }
    }
}
