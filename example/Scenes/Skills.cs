// Skills as the game holds them: a skill prefab (Skill + its SkillData asset + the prefab it spawns), instantiated
// under its caster (as SkillNonRegular.LoadSkill does) and launched.
using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using TalvoNo;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GartaRel.Example
{
    public static class Skills
    {
        public static T Data<T>(Action<T> set = null) where T : SkillData
        {
            var data = ScriptableObject.CreateInstance<T>();
            set?.Invoke(data);
            return data;
        }

        /// <summary>A projectile prefab: a trigger circle with a Hitbox on a body without gravity, and the Projectile.</summary>
        public static GameObject Bolt(string name = "Bolt")
        {
            var go = Shape(name, 0.25f, typeof(Rigidbody2D), typeof(Projectile));
            go.GetComponent<Rigidbody2D>().gravityScale = 0f;
            return go;
        }

        /// <summary>An area prefab: a trigger circle of the given radius with a Hitbox, and the AOE.</summary>
        public static GameObject Area(float radius, string name = "Area") => Shape(name, radius, typeof(AOE));

        /// <summary>A force field prefab: it pushes or pulls the bodies in its range.</summary>
        public static GameObject Field(string name = "Field") => PlayerLoop.CreatePrefab(name, typeof(PXForce.ForceField));

        /// <summary>A laser beam prefab: its ray sensor finds the first enemy in its way, its line is drawn to it.</summary>
        public static GameObject Beam(string name = "Beam") =>
            PlayerLoop.CreatePrefab(name, typeof(LineRenderer), typeof(SensorToolkit.RaySensor2D), typeof(Laser));

        static GameObject Shape(string name, float radius, params Type[] parts)
        {
            var go = PlayerLoop.CreatePrefab(name, new[] { typeof(CircleCollider2D), typeof(Hitbox) }.Concat(parts).ToArray());
            var col = go.GetComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = radius;
            return go;
        }

        /// <summary>A skill prefab aimed at enemies, with its data and the prefab it spawns.</summary>
        public static Skill Prefab(string id, SkillData data, GameObject spawns, float damage = 10f, float cooldown = 1f, params Type[] extra)
        {
            var skill = PlayerLoop.CreatePrefab(id, new[] { typeof(Skill) }.Concat(extra).ToArray()).GetComponent<Skill>();
            skill.id = id;
            skill.data = data;
            skill.prefab = spawns;
            skill.damage = damage;
            skill.cooldown = cooldown;
            skill.type = HitType.Enemy;
            skill.knockbackForce = 0f;
            skill.subSkills = new List<SubSkill>();
            return skill;
        }

        /// <summary>A weapon talent prefab: its SkillNonRegular holds the skill prefab and one entry per level; currentMamata
        /// holds an empty entry, as Unity's serializer fills every [Serializable] field of an asset.</summary>
        public static Talent Weapon(string id, Skill skill, Action<SkillNonRegular> set, params NonRegularSkill[] levels)
        {
            var talent = Talents.Prefab(id, type: TalentType.Weapon);
            talent.AddAction<SkillNonRegular>(a =>
            {
                a.prefab = skill.gameObject;
                a.aim = AimType.FaceDirection;
                a.currentMamata = new NonRegularSkill();
                a._nonRegularSkills = levels.ToList();
                set?.Invoke(a);
            });
            return talent;
        }
    }
}
