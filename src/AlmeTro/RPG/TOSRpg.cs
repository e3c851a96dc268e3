using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    /// <summary>
    /// The RPG sheet of a creature: how its stats grow per level, and the names of the stats.
    /// </summary>
    public class TOSRpg : MonoBehaviour
    {
        /// <summary>
        /// The stats a creature can have. The names are the keys of the Stats component (None is no stat).
        /// </summary>
        public enum ExistingStats
        {
            /// <summary>
            /// StatDict uses each value's name as its Stats key, so renaming a value renames the
            /// key it looks up.
            /// </summary>
            HP,
            /// <summary>
            /// StatName puts a space before the last capital of an uppercase run, so this reads HP
            /// Regen and MagicArmor reads Magic Armor.
            /// </summary>
            HPRegen,
            /// <summary>
            /// The damage calculator reads Armor, MagicArmor and PhysicalPower as plain strings, so
            /// these names must match them.
            /// </summary>
            Armor,
            MagicArmor,
            MoveSpeed,
            PhysicalPower,
            /// <summary>
            /// ElementName maps Magical to this key by string.
            /// </summary>
            MagicPower,
            AttackSpeed,
            CriticalChance,
            CriticalDamage,
            SpellAcceleration,
            Gathering,
            Luck,
            Greed,
            Faith,
            Perseverance,
            Occultism,
            SummonLimit,
            SentryLimit,
            /// <summary>
            /// None is left out of StatDict and StatName, so indexing either with None throws
            /// KeyNotFoundException.
            /// </summary>
            None
        }

        /// <summary>
        /// Serializable so the inspector shows and saves each StatScale inside the component.
        /// </summary>
        [Serializable]
        public class StatScale
        {
            public ExistingStats Stat;
            public float basePercentagePerLevel;
        }

        [Header("Base")]
        public float armor;
        public float magicArmor;
        public float moveSpeed;

        [Header("Per level (base %)")]
        public float hpScaling;
        public float healthRegenScaling;
        public StatScale mainScale = new StatScale();
        public StatScale secondaryScale = new StatScale();

        /// <summary>
        /// The key of each stat in the Stats component.
        /// </summary>
        public static readonly Dictionary<ExistingStats, string> StatDict =
            Enum.GetValues(typeof(ExistingStats)).Cast<ExistingStats>().Where(s => s != ExistingStats.None).ToDictionary(s => s, s => s.ToString());

        /// <summary>
        /// The name of each stat as the player reads it ("HPRegen" reads "HP Regen").
        /// </summary>
        public static readonly Dictionary<ExistingStats, string> StatName =
            StatDict.ToDictionary(p => p.Key, p => Regex.Replace(p.Value, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " "));

        /// <summary>
        /// The stat that scales the damage of each element.
        /// </summary>
        public static readonly Dictionary<HitboxElement, string> ElementName = new Dictionary<HitboxElement, string>
        {
            { HitboxElement.Blood, "Blood" },
            { HitboxElement.Dark, "Dark" },
            { HitboxElement.Fire, "Fire" },
            { HitboxElement.Ice, "Ice" },
            { HitboxElement.Nature, "Nature" },
            { HitboxElement.Sacred, "Sacred" },
            { HitboxElement.Physical, "PhysicalPower" },
            { HitboxElement.Magical, "MagicPower" },
            { HitboxElement.Faith, "Faith" },
            { HitboxElement.Perseverance, "Perseverance" },
            { HitboxElement.Occultism, "Occultism" },
        };
    }
}
