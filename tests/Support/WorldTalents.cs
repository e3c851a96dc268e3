// The world talent actions and talent helpers reach, besides the hero (GartaRel.Example.World.Hero) and talents (Support/Talents.cs):
// the run's caps, allies to summon, ray sensors and foes.
using System.Collections.Generic;
using AlmeTro.RPG;
using AlmeTro.Talents;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public static class WorldTalents
    {
        /// <summary>GameAssets as the scene holds it, for its weapon/relic caps (its pre-pooling, J02, switched off).</summary>
        public static GameAssets Assets(int maxWeapons = 6, int maxRelics = 6) => GartaRel.Example.World.Scene<GameAssets>("Game", a =>
        {
            a.enabled = false;
            a.maxWeaponsCount = maxWeapons;
            a.maxRelicsCount = maxRelics;
        });

        /// <summary>An ally prefab (summon, champion, sentry) with the parts Ally and AllyFollower use.</summary>
        public static Ally AllyPrefab(string id, AllyType type = AllyType.Summon, int slots = 1, float hp = 100f)
        {
            var go = PlayerLoop.CreatePrefab(id, typeof(Stats), typeof(Hurtbox), typeof(Health), typeof(Animator),
                typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(TOSTalentProxy), typeof(Ally));
            go.GetComponent<Stats>().inspectorStats = new List<FloatStat> { new FloatStat("MoveSpeed", 300f), new FloatStat("PhysicalPower", 10f) };
            var health = go.GetComponent<Health>();
            health.baseValue = hp;
            health.managedDeath = false;
            go.GetComponent<Rigidbody2D>().gravityScale = 0f;
            var ally = go.GetComponent<Ally>();
            ally.intlID = id;
            ally.type = type;
            ally.slots = slots;
            return ally;
        }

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
