// Builders for fights, shaped like the game's prefabs: a fighter (Stats, Hurtbox, Health, a body collider) and a
// weapon hitbox on a child with a trigger collider and a kinematic body.
using System.Linq;
using AlmeTro.RPG;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using AlmeTro;
using UnityEngine;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public static class Combat
    {
        // The stats the damage calculators and Health read; 0 unless given.
        static readonly string[] StatNames = { "PhysicalPower", "MagicPower", "CriticalChance", "CriticalDamage", "Armor", "MagicArmor", "HPRegen", "Spirit" };

        public static Health Fighter(string name, Vector2 at, float hp = 500f, params (string stat, float value)[] stats)
        {
            var go = new GameObject(name);
            go.SetActive(false); // fields set as the inspector would, before Awake
            go.transform.position = at;
            var s = go.AddComponent<Stats>();
            foreach (var n in StatNames) s.inspectorStats.Add(new FloatStat(n, stats.FirstOrDefault(x => x.stat == n).value));
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Hurtbox>();
            go.AddComponent<Health>().baseValue = hp;
            go.SetActive(true);
            return go.GetComponent<Health>();
        }

        public static Hitbox Weapon(Health owner, float damage, Vector2 offset, HitboxElement element = HitboxElement.Physical)
        {
            var go = new GameObject(owner.name + "Weapon");
            go.SetActive(false);
            go.transform.SetParent(owner.transform);
            go.transform.localPosition = offset;
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var hitbox = go.AddComponent<Hitbox>();
            hitbox.Owner = owner.gameObject;
            hitbox.alias = "sword";
            hitbox.baseDamage = damage;
            hitbox.element = element;
            go.SetActive(true);
            return hitbox;
        }

        // The gameplay scene's GameManager (J02). Its Awake spawns the chosen hero's prefab under the spawn point and
        // hands the camera rig to Hero.Instance, so the hero (World.Hero) comes first; the prefab is an empty stand-in.
        public static GameManager Game() => GartaRel.Example.World.Scene<GameManager>("Game", gm =>
        {
            gm.spawnPoint = new GameObject("SpawnPoint").transform;
            gm.vylat = gm.ninn = gm.lance = gm.rhys = gm.allure = gm.veromus = gm.lyah = gm.maeve = PlayerLoop.CreatePrefab("HeroPrefab");
            gm.unlockableDatabase = new GameObject("Unlockables").AddComponent<UnlockableDatabase>();
        });
    }
}
