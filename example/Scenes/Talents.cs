// Talents as the game holds them: a talent prefab (root GameObject with Talent, each Action / Filter on a child object,
// as Talent.CreateAction / CreateFilter lay them out) given to a creature's TOSTalentProxy through AddTalent.
using System;
using System.Collections.Generic;
using AlmeTro.RPG;
using AlmeTro.Talents;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using TalvoNo;
using UnityEngine;
using Action = TalvoNo.Action;

namespace GartaRel.Example
{
    public static class Talents
    {
        /// <summary>The stats TOSDamageCalculator reads, all at 0; add more with Stats.BuildFloatStat.</summary>
        public static readonly string[] CombatStats = { "PhysicalPower", "MagicPower", "CriticalChance", "CriticalDamage", "Armor", "MagicArmor" };

        /// <summary>A creature that holds talents like the hero or an enemy: Stats, Hurtbox, Health (hp, unmanaged death) and TOSTalentProxy.
        /// TOSTalentProxy wires its hit/damage/death/gift hooks a frame after Start: call Wire() before raising those.</summary>
        public static TOSTalentProxy Owner(string name = "Hero", float hp = 500f)
        {
            var go = new GameObject(name);
            var stats = go.AddComponent<Stats>();
            foreach (var s in CombatStats) stats.BuildFloatStat(s, new FloatStat(s, 0f));
            go.AddComponent<Hurtbox>();
            var health = go.AddComponent<Health>();
            health.Attribute = new PoolStat("Health", hp, 0f, 99999f, false);
            health.managedDeath = false;   // its death is not counted by the run (GameManager, loot, death FX)
            return go.AddComponent<TOSTalentProxy>();
        }

        /// <summary>Runs the frames that start the owners (TOSTalentProxy.Start yields once before it wires its hooks).</summary>
        public static void Wire()
        {
            for (int i = 0; i < 3; i++) PlayerLoop.Step(0.02f);
        }

        /// <summary>A talent prefab (an asset: no lifecycle until AddTalent instantiates it).</summary>
        public static Talent Prefab(string id, TriggerType trigger = TriggerType.None, TalentType type = TalentType.Effect,
            LifeCycleHook hook = LifeCycleHook.OnPreExecute, ActionPointOfView from = ActionPointOfView.Caster)
        {
            var talent = PlayerLoop.CreatePrefab(id, typeof(Talent)).GetComponent<Talent>();
            talent.id = id;
            talent.talentName = id;
            talent.trigger = trigger;
            talent.talentType = type;
            talent.hook = hook;
            talent._from = from;
            talent.scaling = new List<int> { 1, 2, 3, 4, 5 };
            return talent;
        }

        /// <summary>Adds an action of type T on a child of the talent prefab and lists it in Talent.actions.</summary>
        public static T AddAction<T>(this Talent prefab, System.Action<T> set = null) where T : Action
        {
            var piece = Piece<T>(prefab, "Action - " + typeof(T).Name);
            set?.Invoke(piece);
            prefab.actions.Add(piece);
            return piece;
        }

        /// <summary>Adds a filter of type T on a child of the talent prefab and lists it in Talent.filters.</summary>
        public static T AddFilter<T>(this Talent prefab, System.Action<T> set = null) where T : Filter
        {
            var piece = Piece<T>(prefab, "Filter - " + typeof(T).Name);
            set?.Invoke(piece);
            prefab.filters.Add(piece);
            return piece;
        }

        static T Piece<T>(Talent prefab, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(prefab.transform, false);   // part of the asset from here: no lifecycle
            return child.AddComponent<T>();
        }

        /// <summary>A weapon hitbox on the attacker, registered on its proxy the way SkillInstance.SetHitbox does.</summary>
        public static Hitbox Weapon(TOSTalentProxy attacker, float damage, string alias = "sword")
        {
            var go = new GameObject(alias);
            go.transform.SetParent(attacker.transform, false);
            var hitbox = go.AddComponent<Hitbox>();
            hitbox.baseDamage = damage;
            hitbox.alias = alias;
            attacker.RegisterHitbox(hitbox);
            return hitbox;
        }
    }
}
