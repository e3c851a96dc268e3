// The world talent helpers reach, besides the hero (World.Hero), the run's caps (RunScene.Assets), allies
// (World.AllyPrefab) and the talents (TalentCatalogue): the ray sensors of the glyphs and the foes they see, the
// helpers themselves (God Touch, the consecration glyph), the Jinn's bolt and the dual guns' hold effects.
using AlmeTro.RPG;
using JALMEFEN.HitboxSystem;
using MoreMountains.Feedbacks;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Example
{
    public static class WorldTalents
    {
        /// <summary>A ray sensor on a child of holder, looking right along x for colliders on the default layer.</summary>
        public static RaySensor2D Ray(GameObject holder, float length = 5f)
        {
            var ray = new GameObject("Ray").AddComponent<RaySensor2D>();
            ray.transform.SetParent(holder.transform, false);
            ray.Length = length;
            ray.Direction = Vector2.right;
            ray.DetectsOnLayers = 1;
            return ray;
        }

        /// <summary>God Touch: while a foe is in its ray it calls for its blessing, unless on cooldown ("godtouchsave").</summary>
        public static GodTouch GodTouch()
        {
            var touch = new GameObject("GodTouch");
            Ray(touch);
            return touch.AddComponent<GodTouch>();
        }

        /// <summary>The consecration glyph: while foes stand in its ray the holy encouragement empowers the hero.</summary>
        public static GartaRel.ConsecrationGlyphHandler ConsecrationGlyph()
        {
            var glyph = new GameObject("Consecration");
            Ray(glyph);
            return glyph.AddComponent<GartaRel.ConsecrationGlyphHandler>();
        }

        /// <summary>A Jinn skill's hitbox on the hero: its injector gives it the JinnDamageCalculator once enabled.</summary>
        public static Hitbox JinnBolt(AlmeTro.Talents.TOSTalentProxy hero, float damage)
        {
            var bolt = Talents.Weapon(hero, damage, "jinnbolt");
            bolt.gameObject.AddComponent<JinnSkillCalculatorInjector>();
            return bolt;
        }

        /// <summary>The dual guns' hold effect prefab: "EndDualGunHold" stops its feedbacks and despawns it.</summary>
        public static GameObject DualGunHold() => PlayerLoop.CreatePrefab("DualGunHold", typeof(MMFeedbacks), typeof(DualGunHoldDisabler));

        /// <summary>Polaris's effect prefab: "EndDualGunHold" stops it, plays its stop feedback on the hero and destroys it.</summary>
        public static GameObject Polaris()
        {
            var polaris = PlayerLoop.CreatePrefab("Polaris", typeof(MMFeedbacks), typeof(Polaris));
            polaris.GetComponent<Polaris>().stopFeedback = PlayerLoop.CreatePrefab("PolarisStop", typeof(MMFeedbacks));
            return polaris;
        }

        /// <summary>A foe's body (a collider) at x on the ground line.</summary>
        public static GameObject Foe(float x)
        {
            var foe = new GameObject("Foe");
            foe.transform.position = new Vector3(x, 0f, 0f);
            foe.AddComponent<CircleCollider2D>();
            return foe;
        }
    }
}
