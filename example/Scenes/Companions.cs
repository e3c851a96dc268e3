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
            // Both weapons join the Shuffler's relics, so a Templar or a Bloodmancer weapon can
            // come among the offers and call its NPC.
            Object.FindObjectOfType<Shuffler>().allRelics.AddRange(new[] { Weapon("holy-sword", TalentSubtype.Templar), Weapon("blood-fang", TalentSubtype.Bloodmancer) });
            AllyList();
            // The menus' persistent FamiliarAPI wins when it exists; otherwise the shop builds the
            // familiars here.
            if (FamiliarAPI.Instance == null) Shops.Familiars();
        }

        /// <summary>A weapon of a loyalty (its subtype).</summary>
        public static Talent Weapon(string id, TalentSubtype loyalty)
        {
            var weapon = RunScene.Weapon(id);
            weapon.talentSubType = loyalty;
            return weapon;
        }

        /// <summary>The loyalty system: a weapon of a class with a mission (Templar, Bloodmancer, Smith, Elementalist,
        /// Necromancer, Paladin, Priest, Engineer, Alchemist) calls its mission NPC 3 to 5 minutes later.</summary>
        public static LoyaltySystem Loyalties() => World.Scene<LoyaltySystem>("Loyalties", l =>
        {
            // The Templar's mission calls 5 demons and its NPC appears 50 u from the hero.
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Templar, NpcPrefab = TemplarMission(demons: 5, npcAt: 50f) });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Bloodmancer, NpcPrefab = VampireMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Smith, NpcPrefab = BlacksmithMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Elementalist, NpcPrefab = ElementalistMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Necromancer, NpcPrefab = NecromancerMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Paladin, NpcPrefab = PaladinMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Priest, NpcPrefab = PriestMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Engineer, NpcPrefab = EngineerMission() });
            l.Loyalties.Add(new Loyalty { type = TalentSubtype.Alchemist, NpcPrefab = AlchemistMission() });
        });

        // A mission NPC prefab: a champion ally with its mission, appearing npcAt away.
        static T Npc<T>(string ally, string id, string title, float npcAt, params (string field, object value)[] fields) where T : AllyMission
        {
            // The mission sits on a champion ally prefab, so the NPC joins as that ally once the
            // mission is done.
            var mission = World.AllyPrefab(ally, AllyType.Champion).gameObject.AddComponent<T>();
            mission.id = id;
            RangeSensor2D Sensor() => PlayerLoop.CreatePrefab("Sensor", typeof(RangeSensor2D)).GetComponent<RangeSensor2D>();
            // The start distance spans npcAt to npcAt + 1, so 50 places the NPC 50–51 u away. Each
            // mission gets its own water and tree sensors.
            foreach (var (f, v) in new (string, object)[] { ("defaultId", title), ("minimumStartDistance", npcAt), ("maximumStartDistance", npcAt + 1f),
                         ("waterSensor", Sensor()), ("treeSensor", Sensor()) })
                World.Set(mission, f, v);
            foreach (var (f, v) in fields)   // a null value: a child of the prefab (a point, or an area shown while the mission runs)
                World.Set(mission, f, v ?? (f.EndsWith("Point") ? RunScene.Child(mission.gameObject, f).transform : Area(mission.gameObject, f)));
            return mission;
        }

        /// <summary>The Templar's mission NPC: reached, it calls its demons 20-25 away; when they are dead it joins.</summary>
        public static TemplarMission TemplarMission(int demons, float npcAt) => Npc<TemplarMission>("templar", "templar-mission", "Templar's Trial", npcAt,
            ("demonAmount", demons), ("demonSpawnMinimumDistance", 20f), ("demonSpawnMaximumDistance", 25f), ("demonPrefab", Mobs.Mob("Demon", hp: 60f, damage: 8f)));

        /// <summary>The Vampire's mission NPC: reached, it marks the enemies near it (blood-mark: one slain within 10 of
        /// it drops a blood potion) and drinks the blood potions that come near it; twelve end its thirst, and it joins as the Bloodmancer ally
        /// ("bloodmancer", whose blood Brothers in Blood spends).</summary>
        public static VampireMission VampireMission()
        {
            var potion = RunScene.Orb(CurrencyType.BloodPotion, "BloodPotion");
            potion.timeGoingToHero = 8f;   // its speed to the vampire that calls it
            var mark = Talents.Prefab("blood-mark", TriggerType.OnDeath, from: ActionPointOfView.Target);   // on the marked enemy
            mark.AddAction<BloodmancerKill>(a => a.prefab = potion.gameObject);
            var npc = Npc<VampireMission>("bloodmancer", "vampire-mission", "Vampire's Thirst", 50f, ("barPrefab", Bar("VampireBar")), ("talent", mark), ("potionAmount", 12),
                ("barPoint", null), ("stayArea", null));
            foreach (var (sensor, layer) in new[] { ("enemySensor", "Enemy"), ("bloodSensor", "Default") })
            {
                var range = RunScene.Child(npc.gameObject, sensor).AddComponent<RangeSensor2D>();
                (range.DetectsOnLayers, range.CheckInterval) = (LayerMask.GetMask(layer), 0.2f);   // the enemies; the potions
                range.gameObject.SetActive(false);   // the mission shows them when it starts
                World.Set(npc, sensor, range);
            }
            return npc;
        }

        /// <summary>The Blacksmith's mission NPC: reached, it walks to three ores 30-50 away and mines each while the hero stays near.</summary>
        public static BlacksmithMission BlacksmithMission()
        {
            var npc = Npc<BlacksmithMission>("blacksmith", "blacksmith-mission", "Blacksmith's Ores", 50f, ("barPrefab", Bar("OreBar")),
                ("orePrefab", PlayerLoop.CreatePrefab("Ore", typeof(SpriteRenderer))));
            // The Blacksmith's bar point and stay area are set here after Npc, as plain children;
            // unlike Npc's areas, this stay area is left active.
            World.Set(npc, "barPoint", RunScene.Child(npc.gameObject, "barPoint").transform);
            World.Set(npc, "stayArea", RunScene.Child(npc.gameObject, "stayArea"));
            return npc;
        }

        /// <summary>The Elementalist's mission NPC: frozen in a block of ice (a mob on "Enemy" the hero's weapons hit) until
        /// the hero breaks it.</summary>
        public static ElementalistMission ElementalistMission()
        {
            var npc = Npc<ElementalistMission>("elementalist", "elementalist-mission", "Elementalist's Ice", 50f, ("barPrefab", Bar("IceBar")));
            var sprite = RunScene.Child(npc.gameObject, "IceSprite").AddComponent<SpriteRenderer>();
            var ice = RunScene.Child(sprite.gameObject, "Ice");   // under the sprite the mission destroys once done
            ice.SetActive(false);   // the mission shows it on Start
            (ice.layer, ice.tag) = (LayerMask.NameToLayer("Enemy"), "Enemy");
            var stats = ice.AddComponent<JALMEFEN.Stats.Stats>();
            // Every combat stat is present at 0, so reading any of them on the ice finds a value.
            foreach (var stat in Talents.CombatStats) stats.inspectorStats.Add(new JALMEFEN.Stats.FloatStat(stat, 0f));
            ice.AddComponent<CircleCollider2D>();
            ice.AddComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("enemy");
            ice.AddComponent<AlmeTro.Talents.TOSTalentProxy>();   // read on every creature a weapon hits, as on the mobs
            var health = ice.AddComponent<AlmeTro.RPG.Health>();
            (health.baseValue, health.managedDeath) = (200f, false);
            World.Set(npc, "freezeMob", health);
            World.Set(npc, "freezeSprite", sprite);
            World.Set(npc, "barPoint", RunScene.Child(npc.gameObject, "barPoint").transform);
            World.Set(npc, "breakFX", RunScene.Child(npc.gameObject, "BreakFx").AddComponent<ParticleSystem>());
            return npc;
        }

        /// <summary>The Necromancer's mission NPC: reached, it follows the hero to a graveyard 100-150 away.</summary>
        public static NecromancerMission NecromancerMission() => Npc<NecromancerMission>("necromancer", "necromancer-mission", "Necromancer's Graveyard", 50f,
            ("graveyardPrefab", PlayerLoop.CreatePrefab("Graveyard", typeof(SpriteRenderer), typeof(GartaRel.Minimap.MiniMapSpot))));

        /// <summary>The Paladin's mission NPC: reached, it calls three corrupted souls 25-50 apart; the hero purifies each
        /// by staying 5 s by it.</summary>
        public static PaladinMission PaladinMission()
        {
            // Souls are named CorruptedSoul1 to CorruptedSoul3, each with both shadows, its own
            // bar point and bar.
            PaladinNPC Soul(int i)
            {
                var soul = PlayerLoop.CreatePrefab("CorruptedSoul" + i, typeof(Animator), typeof(SpriteRenderer)).AddComponent<PaladinNPC>();
                foreach (var shadow in new[] { "normalShadow", "corruptedShadow" }) World.Set(soul, shadow, RunScene.Child(soul.gameObject, shadow).AddComponent<SpriteRenderer>());
                World.Set(soul, "progressBarPoint", RunScene.Child(soul.gameObject, "barPoint").transform);
                World.Set(soul, "progressBarPrefab", Bar("SoulBar"));
                return soul;
            }
            return Npc<PaladinMission>("paladin", "paladin-mission", "Paladin's Souls", 50f, ("npcPrefabs", new[] { Soul(1), Soul(2), Soul(3) }));
        }

        /// <summary>The Priest's mission NPC: reached, it walks to its cross 50-75 away while the hero stays near it.</summary>
        public static PriestMission PriestMission() => Npc<PriestMission>("priest", "priest-mission", "Priest's Cross", 50f,
            ("crossPrefab", PlayerLoop.CreatePrefab("Cross", typeof(SpriteRenderer))), ("stayArea", null));

        /// <summary>The Engineer's mission NPC (three fusions call it first): reached, it mends its machine for a minute
        /// while the hero stays near.</summary>
        public static EngineerMission EngineerMission() => Npc<EngineerMission>("engineer", "engineer-mission", "Engineer's Machine", 50f,
            ("progressBarPrefab", Bar("FixBar")), ("progressBarPoint", null), ("stayArea", null));

        /// <summary>The Alchemist's mission NPC: reached, it sends the hero for a moon and a sun potion 50-75 away, then
        /// brews them while he stays near.</summary>
        public static AlchemistMission AlchemistMission()
        {
            var tip = PlayerLoop.CreatePrefab("AlchemistTip", typeof(RectTransform), typeof(CanvasGroup));
            foreach (var potion in new[] { "Sun", "Moon" })   // children 0 and 1, shown as each is collected
                RunScene.Child(tip, potion).AddComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
            return Npc<AlchemistMission>("alchemist", "alchemist-mission", "Alchemist's Potions", 50f, ("sunMoonSprite", Sprite.Create(null, default, default)),
                ("moonPotionPrefab", RunScene.Orb(CurrencyType.MoonPotion, "MoonPotion").gameObject), ("sunPotionPrefab", RunScene.Orb(CurrencyType.SunPotion, "SunPotion").gameObject),
                ("tipPrefab", tip), ("barPrefab", Bar("BrewBar")), ("barPoint", null), ("stayArea", null));
        }

        static GameObject Area(GameObject npc, string name)
        {
            var area = RunScene.Child(npc, name);
            // Inactive, so the area shows only while the mission runs.
            area.SetActive(false);
            return area;
        }

        // A mission's progress bar prefab (PXJuicyBar).
        static JALMEFEN.UI.PXJuicyBar Bar(string name)
        {
            var bar = PlayerLoop.CreatePrefab(name, typeof(RectTransform)).AddComponent<JALMEFEN.UI.PXJuicyBar>();
            // The bar is wired before it is handed to a mission as a prefab.
            RunScene.Wire(bar);
            return bar;
        }

        /// <summary>The HUD's ally list: a viewer per ally of the hero.</summary>
        public static AllyUIController AllyList()
        {
            var viewer = PlayerLoop.CreatePrefab("AllyViewer", typeof(RectTransform)).AddComponent<AllyViewer>();
            World.Set(viewer, "nameText", Menus.Text("Name", viewer.transform));
            // Viewers go under the controller's own object; each ally gets a copy of the viewer
            // prefab.
            return World.Scene<AllyUIController>("Allies", ui => { World.Set(ui, "allyContainer", ui.gameObject); World.Set(ui, "allyPrefab", viewer); });
        }
    }
}
