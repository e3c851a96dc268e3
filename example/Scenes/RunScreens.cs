// The run's screens and stands as the gameplay scene holds them: the smuggler's screen with each map's two stat deals
// and the smuggler on the map, the developers' canvas (talent search, stat bonus, level-ups, dummies) and the chamber
// system with its simulators.
using System.Collections.Generic;
using System.Linq;
using AlmeTro.Chamber;
using GartaRel.UI;
using JALMEFEN.Stats;
using SensorToolkit;
using TalvoNo;
using UnityEngine;
using Stat = AlmeTro.RPG.TOSRpg.ExistingStats;

namespace GartaRel.Example
{
    public static class RunScreens
    {
        // The smuggler's deals: the two stats each map offers and what one purchase adds.
        static readonly (string map, Stat first, Stat second)[] Deals =
        {
            ("nightpine", Stat.Armor, Stat.MoveSpeed), ("plaguelands", Stat.MagicArmor, Stat.HPRegen), ("ocean", Stat.PhysicalPower, Stat.MagicPower),
            ("scarletbridge", Stat.CriticalChance, Stat.AttackSpeed), ("gartarel1", Stat.HP, Stat.Luck),
        };
        static readonly (Stat stat, AttributeType type, float value)[] Increases =
        {
            (Stat.Armor, AttributeType.Flat, 5f), (Stat.MoveSpeed, AttributeType.FlatPercentage, 10f), (Stat.MagicArmor, AttributeType.Flat, 5f),
            (Stat.HPRegen, AttributeType.Flat, 1f), (Stat.PhysicalPower, AttributeType.FlatPercentage, 5f), (Stat.MagicPower, AttributeType.FlatPercentage, 5f),
            (Stat.CriticalChance, AttributeType.Flat, 2f), (Stat.AttackSpeed, AttributeType.FlatPercentage, 5f), (Stat.HP, AttributeType.Flat, 10f),
            (Stat.Luck, AttributeType.Flat, 5f),
        };

        /// <summary>The smuggler's screen (UIManager id "smuggler"): two deal cards and the shining coins held.</summary>
        public static SmugglerUIController Smuggler() => Menus.Ui<SmugglerUIController>("smuggler", s =>
        {
            World.Set(s, "hasBack", true);
            World.Set(s, "data", Deals.Select(d => new DealSetting { map = d.map, firstStat = d.first, secondStat = d.second }).ToArray());
            World.Set(s, "statIncrease", Increases.Select(i => new StatDeal { stat = i.stat, type = i.type, value = i.value }).ToArray());
            World.Set(s, "viewers", new[] { Menus.Deal("deal1"), Menus.Deal("deal2") });
            World.Set(s, "statsSprites", Increases.Select(i => new StatSprite { stat = i.stat, sprite = Sprite.Create(null, default, default) }).ToArray());
            World.Set(s, "shiningAmountTmp", Menus.Text("shining", s.transform));
        });

        /// <summary>The smuggler standing on the map: near the hero it shows its prompt, and Interact opens its screen.</summary>
        public static SmugglerInstance SmugglerAt(Vector2 at) => World.Scene<SmugglerInstance>("Smuggler", s =>
        {
            s.transform.position = at;
            World.Set(s, "interactionPrefab", PlayerLoop.CreatePrefab("InteractPrompt", typeof(RectTransform)));
            var sensor = RunScene.Child(s.gameObject, "Sensor").AddComponent<RangeSensor2D>();
            (sensor.SensorRange, sensor.DetectsOnLayers, sensor.CheckInterval) = (2f, LayerMask.GetMask("Ally"), 0.1f);
            World.Set(s, "sensor", sensor);
            World.Set(s, "interactionPoint", RunScene.Child(s.gameObject, "InteractionPoint").transform);
            World.Set(s, "fade", s.GetComponent<FadeInOut>());
        }, typeof(SpriteRenderer), typeof(FadeInOut));

        /// <summary>The developers' canvas (hidden panel): talent search among `talents`, a stat bonus, level-ups and
        /// dummies (a mob of `enemies` by name, the first by default), each with its button as the prefab's inspector joins
        /// it (LevelUP one level a click); the result rows' add, level and delete buttons join their row (DevRowCalls).</summary>
        public static DevCanvas DevPanel(IEnumerable<Talent> talents, params GameObject[] enemies)
        {
            var view = PlayerLoop.CreatePrefab("TalentView", typeof(DEVTalentView), typeof(DevRowCalls)).GetComponent<DEVTalentView>();
            (view.uiTitle, view.levelText) = (Menus.Text("title", view.transform), Menus.Text("level", view.transform));
            (view.addButton, view.levelUpButton, view.deleteButton) = (Menus.Scene<UnityEngine.UI.Button>("add", null, view.transform),
                Menus.Scene<UnityEngine.UI.Button>("up", null, view.transform), Menus.Scene<UnityEngine.UI.Button>("delete", null, view.transform));
            return Menus.Scene<DevCanvas>("DEV", d =>
            {
                d.objInstance = RunScene.Child(d.gameObject, "Panel");
                d.objInstance.SetActive(false);
                var panel = d.objInstance.transform;
                (d.inputField, d.defaultDummy) = (Menus.Scene<TMPro.TMP_InputField>("mob", null, panel), enemies.FirstOrDefault());
                d.Enemies.AddRange(enemies);
                (d.searchField, d.attrBonus) = (Menus.Scene<TMPro.TMP_InputField>("search", null, panel), Menus.Scene<TMPro.TMP_InputField>("bonus", null, panel));
                (d.dropdown, d.damageText, d.talentSearchResult) = (Menus.Scene<TMPro.TMP_Dropdown>("stat", null, panel), Menus.Text("damage", panel), view);
                d.talentContainer = RunScene.Child(d.objInstance, "results");
                foreach (var (name, call) in new (string, UnityEngine.Events.UnityAction)[]
                             { ("Search", d.Search), ("AddAttr", d.AddAttr), ("LevelUP", () => d.LevelUP(1)), ("SpawnDummy", d.SpawnDummy), ("ClearDamage", d.ClearDamage) })
                    Menus.Scene<UnityEngine.UI.Button>(name, b => b.onClick.AddListener(call), panel);
                d.Talents.AddRange(talents);
            });
        }

        /// <summary>The dev panel's result row's inspector calls: add, level and delete on its own buttons (the stand-in's
        /// UnityEvent carries no persistent call through Instantiate, so each row joins them when it wakes).</summary>
        public sealed class DevRowCalls : MonoBehaviour
        {
            void Awake()
            {
                var row = GetComponent<DEVTalentView>();
                row.addButton.onClick.AddListener(row.AddTalent);
                row.levelUpButton.onClick.AddListener(row.UpTalent);
                row.deleteButton.onClick.AddListener(row.DeleteTalent);
            }
        }

        /// <summary>The chamber system (chambers cleared, damage taken in this one) and the simulators that declare the
        /// chamber actions through their talent handlers.</summary>
        public static ChamberProgressSystem Chambers()
        {
            World.Scene<Simulators.EnterSimulator>("EnterSimulator", s => s.talentActionHandler = new TalentActionHandler("enter", "chamber"));
            World.Scene<Simulators.ClearSimulator>("ClearSimulator", s => s.talentActionHandler = new TalentActionHandler("clear", "chamber"));
            return World.Scene<ChamberProgressSystem>("Chambers");
        }
    }
}
