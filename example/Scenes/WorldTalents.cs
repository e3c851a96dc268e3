// The world's talent helpers (J19) where the game's code looks for them, each acting for the talent it reads: on the hero
// prefab (OnHero: God Touch's and the consecration glyph's sight lines, the holy light's reach, the pertinent star's
// caster, the holder of the sensors the talents copy), in the gameplay scene (InScene: the proximity sensor they copy,
// the exorcism glyph, the Jinn's scale, the outburst, the elemental rising's duration), and the prefabs the catalogue's
// talents spawn or cast (the Jinn's bolt, the dual guns' hold effects, the pertinent star, the searing ring, the lunar
// moon).
using AlmeTro.RPG;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using JALMEFEN.Skills.Data;
using MoreMountains.Feedbacks;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Example
{
    public static class WorldTalents
    {
        /// <summary>A ray sensor on a child of holder, looking right along x for colliders on `layers`.</summary>
        public static RaySensor2D Ray(GameObject holder, float length, int layers)
        {
            // The ray sits on its own child named "Ray", so a holder carries at most one ray
            // sensor. Length is in world units, and the sensor sees only colliders on the given
            // layer mask.
            var ray = RunScene.Child(holder, "Ray").AddComponent<RaySensor2D>();
            ray.Length = length;
            ray.Direction = Vector2.right;
            ray.DetectsOnLayers = layers;
            return ray;
        }

        /// <summary>God Touch: while the hero holds "godtouch" and a foe is in its ray it calls for its blessing
        /// ("godtouchtrigger"), unless on cooldown ("godtouchsave"); with no foe in sight the blessing goes.</summary>
        public static GodTouch GodTouch(GameObject hero)
        {
            var touch = RunScene.Child(hero, "GodTouch");   // a part of the hero prefab
            Ray(touch, 8f, LayerMask.GetMask("Enemy"));
            return touch.AddComponent<GodTouch>();
        }

        /// <summary>The consecration glyph: while foes stand in its ray the holy encouragement empowers the hero.</summary>
        public static ConsecrationGlyphHandler ConsecrationGlyph(GameObject hero)
        {
            var glyph = RunScene.Child(hero, "Consecration");
            Ray(glyph, 8f, LayerMask.GetMask("Enemy"));
            return glyph.AddComponent<ConsecrationGlyphHandler>();
        }

        /// <summary>The hero prefab's helpers: God Touch, the consecration glyph, the holy light (a foe within 2.5 u calls
        /// "holylighttrigger" while the hero lacks "holylightheal"), the pertinent star's caster (its skill at a point) and
        /// the holder of the sensors the talents copy onto the hero.</summary>
        public static void OnHero(GameObject hero)
        {
            GodTouch(hero);
            ConsecrationGlyph(hero);
            var light = RunScene.Child(hero, "HolyLight").AddComponent<RangeSensor2D>();
            (light.SensorRange, light.DetectsOnLayers, light.CheckInterval) = (2.5f, LayerMask.GetMask("Enemy"), 0.25f);
            light.gameObject.AddComponent<HolyLight>();

            var star = RunScene.Child(hero, "PertinentStar");
            // The star's area lasts 0.5 s and deals 30 damage.
            var skill = Skills.Prefab("pertinentstar", Skills.Data<AOEData>(d => d.duration = 0.5f), Skills.Area(1.5f, "Star"), damage: 30f);
            GameScenes.Keyed(skill);
            // Passing false keeps the skill's local position rather than its world position, so it
            // sits at the star child's origin.
            skill.transform.SetParent(star.transform, false);   // part of the hero prefab
            skill.owner = hero;
            star.AddComponent<SkillNonRegular>().skill = skill;
            star.AddComponent<PertinentStarManager>();
            // This empty child receives the sensor copies, so it has to exist on the hero before
            // any talent copies a sensor onto it.
            RunScene.Child(hero, "SensorHolder");
        }

        /// <summary>The gameplay scene's helpers: the proximity sensor's template, the exorcism glyph (every third exorcism,
        /// "onexorcismproc", gives the hero soul enhancement), the Jinn's scale (the "jinn" talent's level), the outburst a slain foe may set off, and the
        /// elemental rising's duration (the Frostfire mastery's: built after the masteries).</summary>
        public static void InScene()
        {
            // The template is parked at y = -1000 so that its 4 u trigger overlaps nothing in play
            // while it waits to be copied.
            var bases = new GameObject("SensorBases");   // out of the way: what ProximityCheckAction copies under the hero's SensorHolder
            bases.transform.position = new Vector3(0f, -1000f, 0f);
            var proximity = RunScene.Child(bases, "ProximitySensorBase");   // mobs within 4 u
            var area = proximity.AddComponent<CircleCollider2D>();
            (area.isTrigger, area.radius) = (true, 4f);
            var sensor = proximity.AddComponent<TriggerSensor2D>();
            (sensor.EnableTagFilter, sensor.AllowedTags) = (true, new[] { "Enemy" });
            // TalentCatalogue must already hold "soulenhancement" when this runs. Three stacks
            // makes every third exorcism give the enhancement.
            World.Scene<ExorcismGlyphHandler>("ExorcismGlyph", g => (g.maxStacks, g.SoulEnhancementPrefab) = (3, TalentCatalogue.Get("soulenhancement").gameObject));
            World.Scene<JinnHandler>("Jinn", j => j.jinnTalentid = "jinn");
            var outburst = Skills.Prefab("outburst", Skills.Data<AOEData>(d => d.duration = 0.5f), Skills.Area(2f, "Outburst"), damage: 20f);
            GameScenes.Keyed(outburst);
            World.Scene<OutburstManager>("Outburst", o => o.outburstSkill = outburst.gameObject);
            // This reads the catalogue's "elementalrising" talent through its SkillNonRegular
            // child and that prefab's Skill. It throws if either is absent or if the data is not
            // AOEData.
            World.Scene<ElementalRisingControl>("ElementalRising", e =>
                e.aoeData = (AOEData)TalentCatalogue.Get("elementalrising").GetComponentInChildren<SkillNonRegular>().prefab.GetComponent<Skill>().data);
        }

        /// <summary>The Jinn's bolt: its injector gives its hitbox the JinnDamageCalculator once spawned.</summary>
        public static GameObject JinnBolt()
        {
            var bolt = Skills.Bolt("JinnBolt");
            // The injector travels with the bolt prefab, so every spawned bolt carries it.
            bolt.AddComponent<JinnSkillCalculatorInjector>();
            return bolt;
        }

        /// <summary>The dual guns' hold effect prefab: "EndDualGunHold" stops its feedbacks and despawns it.</summary>
        public static GameObject DualGunHold() => PlayerLoop.CreatePrefab("DualGunHold", typeof(MMFeedbacks), typeof(DualGunHoldDisabler));

        /// <summary>Polaris's effect prefab: "EndDualGunHold" stops it, plays its stop feedback on the hero and destroys it.</summary>
        public static GameObject Polaris()
        {
            var polaris = PlayerLoop.CreatePrefab("Polaris", typeof(MMFeedbacks), typeof(Polaris));
            // The stop feedback is a prefab of its own, separate from Polaris's MMFeedbacks.
            polaris.GetComponent<Polaris>().stopFeedback = PlayerLoop.CreatePrefab("PolarisStop", typeof(MMFeedbacks));
            return polaris;
        }

        /// <summary>A pertinent star's mark: a second after it appears, the hero's star falls on it.</summary>
        public static GameObject StarMark() => PlayerLoop.CreatePrefab("StarMark", typeof(PertinentStarCaster));

        /// <summary>A ring that gives `gift` to every mob coming within 2.5 u of it, with an impact on the mob.</summary>
        public static GameObject SearingRing(GameObject gift)
        {
            var ring = PlayerLoop.CreatePrefab("SearingRing", typeof(RangeSensor2D), typeof(EnemySensorGifter));
            var sensor = ring.GetComponent<RangeSensor2D>();
            (sensor.SensorRange, sensor.DetectsOnLayers, sensor.CheckInterval) = (2.5f, LayerMask.GetMask("Enemy"), 0.25f);
            var gifter = ring.GetComponent<EnemySensorGifter>();
            gifter.gift = gift;
            gifter.impact = PlayerLoop.CreatePrefab("SearImpact", typeof(ParticleSystem), typeof(PXImpact));
            return ring;
        }

        /// <summary>The lunar moon: an area whose ray, once it has risen, touches a foe and calls "lunarshield" and "lunarembraceheal".</summary>
        public static GameObject Moon()
        {
            var moon = Skills.Area(1.5f, "Moon");
            var ray = moon.AddComponent<RaySensor2D>();   // it reports bodies: the moon's own area has none
            (ray.Length, ray.Direction, ray.DetectsOnLayers) = (4f, Vector2.right, LayerMask.GetMask("Enemy"));
            // The value is parsed through the property's own runtime type, so it matches whichever
            // SensorMode RaySensor2D uses. Parse throws if that enum has no "RigidBodies".
            World.Set(ray, "DetectionMode", System.Enum.Parse(ray.DetectionMode.GetType(), "RigidBodies"));   // (src/SensorToolkit holds a SensorMode of its own)
            moon.AddComponent<LunarShield>();
            moon.AddComponent<LunarEmbraceHealing>();
            return moon;
        }
    }
}
