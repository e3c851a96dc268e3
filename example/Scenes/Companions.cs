// The hero's companions in the gameplay scene: the loyalty system with the mission NPCs its loyalties call (the
// Templar for Templar weapons, the Vampire for Bloodmancer weapons) and those weapons among the offers, the HUD's ally
// list, and the familiars (FamiliarAPI, persistent; built here only when no menu brought one).
using System;
using System.Collections.Generic;
using Game.Scripts.The_GartaRel.UI.Menu;
using GartaRel.Allies.Mission;
using GartaRel.Familiars;
using GartaRel.Talents;
using GartaRel.UI;
using SensorToolkit;
using TalvoNo;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GartaRel.Example
{
    public static class Companions
    {
        public static void Build()
        {
            Loyalties();
            Object.FindObjectOfType<Shuffler>().allRelics.AddRange(new[] { Weapon("holy-sword", TalentSubtype.Templar), Weapon("blood-fang", TalentSubtype.Bloodmancer) });
            AllyList();
            if (FamiliarAPI.Instance == null) Shops.Familiars();
        }

        /// <summary>A weapon of a loyalty (its subtype).</summary>
        public static Talent Weapon(string id, TalentSubtype loyalty)
        {
            var weapon = RunScene.Weapon(id);
            weapon.talentSubType = loyalty;
            return weapon;
        }

        /// <summary>The loyalty system: a Templar or Bloodmancer weapon calls its mission NPC 3 to 5 minutes later.</summary>
        public static LoyaltySystem Loyalties() => World.Scene<LoyaltySystem>("Loyalties", l =>
        {
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Templar, NpcPrefab = TemplarMission(demons: 5, npcAt: 50f) });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Bloodmancer, NpcPrefab = VampireMission() });
        });

        // A mission NPC prefab: a champion ally with its mission, appearing npcAt away.
        static T Npc<T>(string ally, string id, string title, float npcAt, params (string field, object value)[] fields) where T : AllyMission
        {
            var mission = World.AllyPrefab(ally, AllyType.Champion).gameObject.AddComponent<T>();
            mission.id = id;
            RangeSensor2D Sensor() => PlayerLoop.CreatePrefab("Sensor", typeof(RangeSensor2D)).GetComponent<RangeSensor2D>();
            foreach (var (f, v) in new (string, object)[] { ("defaultId", title), ("minimumStartDistance", npcAt), ("maximumStartDistance", npcAt + 1f),
                         ("waterSensor", Sensor()), ("treeSensor", Sensor()) })
                World.Set(mission, f, v);
            foreach (var (f, v) in fields) World.Set(mission, f, v);
            return mission;
        }

        /// <summary>The Templar's mission NPC: reached, it calls its demons 20-25 away; when they are dead it joins.</summary>
        public static TemplarMission TemplarMission(int demons, float npcAt) => Npc<TemplarMission>("templar", "templar-mission", "Templar's Trial", npcAt,
            ("demonAmount", demons), ("demonSpawnMinimumDistance", 20f), ("demonSpawnMaximumDistance", 25f), ("demonPrefab", Mobs.Mob("Demon", hp: 60f, damage: 8f)));

        /// <summary>The Vampire's mission NPC: reached, it marks the enemies near it and drinks the blood potions they drop.</summary>
        public static VampireMission VampireMission()
        {
            var bar = PlayerLoop.CreatePrefab("VampireBar", typeof(RectTransform)).AddComponent<JALMEFEN.UI.PXJuicyBar>();
            RunScene.Wire(bar);
            var npc = Npc<VampireMission>("vampire", "vampire-mission", "Vampire's Thirst", 50f, ("barPrefab", bar), ("talent", Talents.Prefab("blood-mark")));
            foreach (var part in new[] { "barPoint", "stayArea" }) World.Set(npc, part, part == "barPoint" ? RunScene.Child(npc.gameObject, part).transform : RunScene.Child(npc.gameObject, part));
            foreach (var sensor in new[] { "enemySensor", "bloodSensor" }) World.Set(npc, sensor, RunScene.Child(npc.gameObject, sensor).AddComponent<RangeSensor2D>());
            return npc;
        }

        /// <summary>The HUD's ally list: a viewer per ally of the hero.</summary>
        public static AllyUIController AllyList()
        {
            var viewer = PlayerLoop.CreatePrefab("AllyViewer", typeof(RectTransform)).AddComponent<AllyViewer>();
            World.Set(viewer, "nameText", Menus.Text("Name", viewer.transform));
            return World.Scene<AllyUIController>("Allies", ui => { World.Set(ui, "allyContainer", ui.gameObject); World.Set(ui, "allyPrefab", viewer); });
        }
    }
}
