// The map of the gameplay scene as the scene holds it: the map generator streaming each map's chunks (a tree, a prop
// and a vendor spot on each), the vendor manager, the bridge's vertical map with its end and mission, the hero's air
// under water (on the hero prefab), the HUD's clock, the day and night objects, the minimap, the off-screen pointers
// and the parallax layers.
using GartaRel.Clock;
using JALMEFEN.DayCycle.DayCycle;
using JALMEFEN.Parallax;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Example
{
    public static class WorldMap
    {
        public static void Build(ScarletSpawner spawner)
        {
            Map();
            Bridge(spawner);
            ClockUi();
            DayAndNight();
            Minimap();
            World.Pointers();
            Parallax();
        }

        /// <summary>The map generator with a chunk per map (a tree, a prop on its spot, and a vendor spot), and the vendor
        /// manager keeping the map's one vendor, whose shop opens near it.</summary>
        public static MapGenerator Map()
        {
            World.Scene<VendorManager>("VendorManager");
            var vendor = PlayerLoop.CreatePrefab("Vendor", typeof(SpriteRenderer), typeof(GartaRel.Minimap.MiniMapSpot));
            Vendor(vendor);
            Chunk Chunk(string name, string prop) => World.ChunkPrefab(name, PlayerLoop.CreatePrefab(prop, typeof(SpriteRenderer)), 30f, vendor);
            return World.Map(Chunk("Pines", "Shrine"), Chunk("Swamp", "Totem"), Chunk("Reef", "Bubbles"), Chunk("Tower", "Pillar"), Chunk("Planks", "Lamp"));
        }

        /// <summary>The vendor's shop on its prefab: near the hero it shows its prompt, and Interact opens the level-up
        /// screen in vendor mode.</summary>
        static void Vendor(GameObject vendor)
        {
            var shop = vendor.AddComponent<GartaRel.UI.VendorInstance>();
            World.Set(shop, "interactionPrefab", PlayerLoop.CreatePrefab("VendorPrompt", typeof(RectTransform)));
            var sensor = RunScene.Child(vendor, "Sensor").AddComponent<RangeSensor2D>();
            (sensor.SensorRange, sensor.DetectsOnLayers, sensor.CheckInterval) = (2f, LayerMask.GetMask("Ally"), 0.1f);
            World.Set(shop, "sensor", sensor);
            World.Set(shop, "interactionPoint", RunScene.Child(vendor, "InteractionPoint").transform);
        }

        /// <summary>The bridge (scarletbridge): its column of chunks north to its end, whose sensor ends the run when the
        /// hero reaches it, and its mission, both handed to the spawner.</summary>
        public static void Bridge(ScarletSpawner spawner)
        {
            var end = PlayerLoop.CreatePrefab("BridgeEnd");
            var sensor = RunScene.Child(end, "Sensor").AddComponent<RangeSensor2D>();
            (sensor.SensorRange, sensor.DetectsOnLayers) = (5f, LayerMask.GetMask("Ally"));
            World.Set(end.AddComponent<BridgeEndBehaviour>(), "sensor", sensor);
            spawner.verticalMap = World.Scene<VerticalMapGenerator>("BridgeMap", v =>
            {
                v.chunks.Add(new MapGenerator.ChunkConfig { prefab = PlayerLoop.CreatePrefab("BridgePlanks", typeof(SpriteRenderer)), chance = 1 });
                v.finalChunk = end;
            });
            spawner.bridgeMission = World.Scene<GartaRel.Mission.BridgeMission>("BridgeMission", m =>
            {
                foreach (var (f, v) in new[] { ("id", "bridge-mission"), ("defaultId", "Cross the bridge"), ("defaultDescription", "Reach its end") }) World.Set(m, f, v);
            });
        }

        /// <summary>The hero's air under water (UnderwaterManager on the hero prefab) and the bar it shows on the ocean.</summary>
        public static void Underwater(GameObject hero)
        {
            var water = hero.AddComponent<UnderwaterManager>();
            water.progressBar = PlayerLoop.CreatePrefab("AirBar", typeof(RectTransform));
            water.pivot = RunScene.Child(hero, "AirBarPivot").transform;
        }

        /// <summary>The HUD's clock: its sun/moon dial, night arc, play time, hour, day and endless corruption.</summary>
        public static ClockUIController ClockUi() => World.Scene<ClockUIController>("ClockUI", c =>
        {
            RunScene.Wire(c);
            c.timer.gameObject.AddComponent<RectTransform>();
            (c.increase, c.timerRadius) = (90f, 40f);
        });

        /// <summary>The objects shown by day (daylight) and by night (moonlight).</summary>
        public static (DynamicTimeObject day, DynamicTimeObject night) DayAndNight() =>
            (World.Scene<DynamicTimeObject>("Daylight", d => d.period = DynamicTimeObject.Period.Day),
             World.Scene<DynamicTimeObject>("Moonlight", d => d.period = DynamicTimeObject.Period.Night));

        public static MiniMap Minimap() => World.Scene<MiniMap>("MiniMap");

        /// <summary>The parallax layers over the ground (clouds, mist) and the leaves drifting around the hero.</summary>
        public static void Parallax()
        {
            World.Scene<PXParallax>("Clouds", p => p.parallaxEffectMultiplier = new Vector2(0.2f, 0.1f));
            World.Scene<PXParallax>("Mist", p => p.parallaxEffectMultiplier = new Vector2(0.5f, 0.3f));
            World.Scene<PXParallaxParticle>("Leaves", p => p.particlePrefab = PlayerLoop.CreatePrefab("Leaf", typeof(SpriteRenderer)));
        }
    }
}
