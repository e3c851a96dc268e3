// Builders for the screens beside the shops: the first scene's language and font menus, the encyclopedia of the main
// menu, the run's status screen and the tooltips the code opens by id; wired as their scenes and prefabs hold them.
using System.Linq;
using GartaRel.UI;
using GartaRel.UI.Menu;
using JALMEFEN.UI.Tooltip;
using UnityEngine;
using static GartaRel.Example.Menus;
using ExistingStats = AlmeTro.RPG.TOSRpg.ExistingStats;

namespace GartaRel.Example
{
    public static class Screens
    {
        // A prefab or scene object whose UI parts RunScene.Wire fills; the field `data` (set at run time) stays empty.
        public static T Prefab<T>(string name, string data = null) where T : Component =>
            Wire(PlayerLoop.CreatePrefab(name, typeof(RectTransform), typeof(T)).GetComponent<T>(), data);

        public static T Wired<T>(string name, System.Action<T> inspector = null, string data = null, Transform parent = null) where T : Component =>
            Scene<T>(name, c => { Wire(c, data); inspector?.Invoke(c); }, parent);

        static T Wire<T>(T c, string data) where T : Component
        {
            var type = data == null ? null : typeof(T).GetField(data).FieldType;
            if (data != null) World.Set(c, data, PlayerLoop.CreatePrefab("unset", type).GetComponent(type));
            RunScene.Wire(c);
            if (data != null) World.Set(c, data, null);
            return c;
        }

        public static T[] Many<T>(string name, int n, System.Func<string, T> make) => Enumerable.Range(0, n).Select(i => make(name + i)).ToArray();

        // ---- the first scene: language and font ----

        /// <summary>The languages of the options' language setter, in its order.</summary>
        public static readonly string[] Languages = { "en", "pt", "es", "de", "fr", "it", "ja", "ko", "zh-CN", "uk", "ru" };

        /// <summary>The first scene: the language menu ("language", a button per language) opens on the first start; a
        /// pick leads to the font menu ("font": Regular, Pixel and Play), whose Play loads the main menu. Later starts pass
        /// through both to the main menu.</summary>
        public static LanguageUIController LanguageScene()
        {
            Ui<FontUIController>("font", f =>
            {
                World.Set(f, "play", Button("play", f.transform));
                World.Set(f, "tabs", new[] { Button("regular", f.transform), Button("pixel", f.transform) });
                World.Set(f, "selectors", new[] { Go("regular-selector"), Go("pixel-selector") });
            });
            return Ui<LanguageUIController>("language", ui => World.Set(ui, "viewers", Languages.Select(id => Scene<LanguageViewer>(id, v =>
            {
                v.langID = id;
                World.Set(v, "button", Button(id + "-button", v.transform));
            }, ui.transform)).ToArray()));
        }

        // ---- the encyclopedia ----

        /// <summary>The encyclopedia ("encyclopedia"): an armory tab (weapons grouped by class, with the class's mastery and
        /// talents) and a bestiary tab (enemies grouped by biome); two talent and sub-talent slots, two fusion parts, two
        /// level lines.</summary>
        public static EncyclopediaUIController Encyclopedia(WeaponGroup[] weapons, BiomeGroup[] biomes) => Ui<EncyclopediaUIController>("encyclopedia", e =>
        {
            foreach (var g in weapons.Cast<EncyclopediaGroup>().Concat(biomes))
                (g.container, g.cg, g.button, g.toggle) = (Go("group", true), Scene<CanvasGroup>("group"), Button("group"), Image("toggle"));
            World.Set(e, "weaponData", weapons);
            World.Set(e, "enemyData", biomes);
            World.Set(e, "groups", Many("tab", 2, n => Go(n)));
            World.Set(e, "selectors", Many("selector", 2, n => Go(n)));
            World.Set(e, "buttons", Many("tab", 2, n => Button(n)));
            World.Set(e, "weaponViewerPrefab", Prefab<WeaponArmoryViewer>("WeaponViewer", "talent"));
            World.Set(e, "enemyViewerPrefab", Prefab<EnemyViewer>("EnemyViewer", "enemy"));
            World.Set(e, "weaponLevelTmps", Many("level", 2, n => Text(n)));
            foreach (var f in new[] { "talentViewers", "subTalentViewers" }) World.Set(e, f, Many(f, 2, n => Wired<GartaRel.Talents.InGameTalentViewer>(n, null, "talent")));
            World.Set(e, "fusionViewers", Many("fusion", 2, n => Wired<FusionViewer>(n)));
            foreach (var f in new[] { "masteryViewer", "subMasteryViewer" }) World.Set(e, f, Wired<MasteryViewer>(f));
            World.Set(e, "enemyAnimatorRT", Go("enemy", true).AddComponent<RectTransform>());
            RunScene.Wire(e);
        });

        /// <summary>The main menu's encyclopedia: the run's weapons (the dagger and the axe, smiths, with the smiths' mastery
        /// and talent) and its mob (the Ghoul of Nightpine).</summary>
        public static EncyclopediaUIController Encyclopedia()
        {
            var smith = TalvoNo.TalentSubtype.Smith;
            var (weapons, talent) = (new[] { RunScene.Weapon("dagger"), RunScene.Weapon("axe") }, Talents.Prefab("whetstone"));
            foreach (var t in weapons.Append(talent)) t.talentSubType = smith;
            var ghoul = World.MobPrefab("Ghoul", hp: 40f);
            ghoul.intlDefault = "Ghoul";
            ghoul.gameObject.AddComponent<AlmeTro.RPG.TOSRpg>().moveSpeed = 1.2f;
            return Encyclopedia(new[] { new WeaponGroup { type = smith, weapons = weapons, mastery = Mastery(smith), talents = new[] { talent } } },
                new[] { new BiomeGroup { biomeId = "nightpine", enemies = new[] { ghoul } } });
        }

        /// <summary>A mastery prefab of this weapon class (Bleeding's effect).</summary>
        public static Mastery Mastery(TalvoNo.TalentSubtype type)
        {
            var m = PlayerLoop.CreatePrefab("mastery", typeof(GartaRel.Masteries.Bleeding)).GetComponent<Mastery>();
            (m.type, m.intlID, m.defaultName, m.description) = (type, "bleeding", "Bleeding", "{blackSmith} make foes {bleed}: {curDmg} damage, {curChance} chance, {curStacks} stacks.");
            (m.faithScaling, m.perseveranceScaling, m.occultismScaling) = (new(), new(), new());
            m.variables = new[] { "curStacks", "curChance", "curDmg", "bleed", "blackSmith", "stacksDescription", "chanceDescription", "dmgDescription", "curDuration", "healReduc" }
                .ToDictionary(k => "{" + k + "}", _ => new JALMEFEN.Utility.VariableText("", "#DAC5BF"));
            World.Set(m, "bleedTalent", Talents.Prefab("bleeding").gameObject);
            return m;
        }

        // ---- the run's status screen ----

        /// <summary>The stats the status screen lists.</summary>
        public static readonly ExistingStats[] StatusStats =
        {
            ExistingStats.HP, ExistingStats.PhysicalPower, ExistingStats.MagicPower, ExistingStats.Armor, ExistingStats.MagicArmor,
            ExistingStats.MoveSpeed, ExistingStats.AttackSpeed, ExistingStats.CriticalChance, ExistingStats.Gathering, ExistingStats.SummonLimit,
        };

        /// <summary>The status screen ("status", opened by Escape in a run; Back closes it) with a line per stat, two weapon
        /// slots, the passive and two tier talents, five rune slots, a familiar slot and the HUD it hides; no ally lists.</summary>
        public static StatusUIController Status(params ExistingStats[] stats) => Ui<StatusUIController>("status", s =>
        {
            World.Set(s, "hasBack", true);
            World.Set(s, "buffPrefab", Prefab<BuffViewer>("Buff", "talent"));
            World.Set(s, "buffContainer", Go("buffs", true).transform);
            var panel = ((GameObject)World.Get(s, "obj")).transform;   // its viewers show and hide with it
            World.Set(s, "stats", stats.Select(st => Wired<StatViewer>(st.ToString(), v => (v.stat, v.isHp) = (st, st == ExistingStats.HP), parent: panel)).ToArray());
            var armory = RunScene.Child(panel.gameObject, "weapons").transform;   // their own row: a slot's place in it is its weapon slot
            World.Set(s, "weapons", Many("weapon", 2, n => Wired<WeaponViewer>(n, w => w.levelSprites = Many("level", 6, _ => Sprite.Create(null, default, default)), parent: armory)));
            World.Set(s, "familiarViewer", Scene<GartaRel.Familiars.FamiliarViewer>("familiar", f =>
            {
                World.Set(f, "icon", Image("familiar-icon"));
                World.Set(f, "button", Button("familiar-button", f.transform));
                World.Set(f, "hasEquip", false);
                World.Set(f, "hasTooltip", true);
            }, panel));
            World.Set(s, "passive", Wired<TalentStatusViewer>("passive", parent: panel));
            World.Set(s, "talents", Many("tier", 2, n => Wired<TalentStatusViewer>(n, parent: panel)).ToList());
            World.Set(s, "equipped", Many("rune", 5, n => Wired<GartaRel.Enchant.RuneViewer>(n, parent: panel)));
            World.Set(s, "inGame", Go("hud", true));
            var ally = Prefab<AllyViewer>("AllyViewer");
            RunScene.Wire((Component)World.Get(ally, "juicyBar"));   // its health bar's images
            World.Set(s, "allyViewerPrefab", ally);
            World.Set(s, "allyContainers", Many("allies", 3, n => Scene<JALMEFEN.UI.Layout.PXLayout>(n)));   // one per AllyType: champions, summons, sentries
            World.Set(s, "expandButtons", Many("expand", 3, n => Button(n)));
            World.Set(s, "expandImage", Many("expand-image", 3, n => Image(n)));
            RunScene.Wire(s);
        });

        // ---- tooltips ----

        /// <summary>The tooltip manager with a tooltip for each id the code opens ("stat", "buff", "talent", "weapon",
        /// "map", "mastery", "familiar", "ally"), on its canvas; its pointer sensor closes a tooltip when the mouse leaves.</summary>
        public static TooltipManager Tooltips()
        {
            var manager = Scene<TooltipManager>("Tooltips", t =>
                (t.canvas, t.sensorPrefab) = (Scene<Canvas>("TooltipCanvas"), PlayerLoop.CreatePrefab("Pointer", typeof(SensorToolkit.RangeSensor2D)).GetComponent<SensorToolkit.RangeSensor2D>()));
            Tooltip<StatTooltip>("stat");
            Tooltip<BuffTooltip>("buff");
            Tooltip<TalentTooltip>("talent");
            Tooltip<WeaponTooltip>("weapon", w => w.weaponViewer = Prefab<FusionViewer>("WeaponPart"));
            Tooltip<MapTooltip>("map", m => (m.mapsId, m.mapsDescription) = (System.Enum.GetNames(typeof(GartaRel.UI.Maps.MapList)).Select(x => x + "-description").ToArray(),
                new[] { "A pine forest under the moon.", "A land the plague left.", "The sea and its depths.", "The bridge to the castle.", "The castle of GartaRel." }));
            Tooltip<MasteryTooltip>("mastery");
            Tooltip<FamiliarTooltip>("familiar", f => World.Set(f, "xpBar", Bar("familiar-xp")));
            Tooltip<AllyTooltip>("ally", a => World.Set(a, "xpJuicyBar", Bar("ally-xp")));
            return manager;
        }

        static T Tooltip<T>(string id, System.Action<T> inspector = null) where T : TooltipController => Scene<T>(id, t =>
        {
            t.id = id;
            inspector?.Invoke(t);
            RunScene.Wire(t);
            t.tooltip.SetActive(false);
        });
    }
}
