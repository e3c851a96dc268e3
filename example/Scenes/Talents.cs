// Talents as the game holds them: a talent prefab (root GameObject with Talent, each Action / Filter on a child object,
// as Talent.CreateAction / CreateFilter lay them out) given to a creature's TOSTalentProxy through AddTalent.
using System;
using System.Collections.Generic;
using TalvoNo;
using UnityEngine;
using Action = TalvoNo.Action;

namespace GartaRel.Example
{
    public static class Talents
    {
        /// <summary>The stats TOSDamageCalculator reads, all at 0; add more with Stats.BuildFloatStat.</summary>
        public static readonly string[] CombatStats = { "PhysicalPower", "MagicPower", "CriticalChance", "CriticalDamage", "Armor", "MagicArmor" };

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

    }
}
