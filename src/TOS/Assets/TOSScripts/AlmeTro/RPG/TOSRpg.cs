using System;
using System.Collections.Generic;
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
            HP,
            HPRegen,
            Armor,
            MagicArmor,
            MoveSpeed,
            PhysicalPower,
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
            None
        }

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
        public static readonly Dictionary<ExistingStats, string> StatDict = new Dictionary<ExistingStats, string>
        {
            { ExistingStats.HP, "HP" },
            { ExistingStats.HPRegen, "HPRegen" },
            { ExistingStats.Armor, "Armor" },
            { ExistingStats.MagicArmor, "MagicArmor" },
            { ExistingStats.MoveSpeed, "MoveSpeed" },
            { ExistingStats.PhysicalPower, "PhysicalPower" },
            { ExistingStats.MagicPower, "MagicPower" },
            { ExistingStats.AttackSpeed, "AttackSpeed" },
            { ExistingStats.CriticalChance, "CriticalChance" },
            { ExistingStats.CriticalDamage, "CriticalDamage" },
            { ExistingStats.SpellAcceleration, "SpellAcceleration" },
            { ExistingStats.Gathering, "Gathering" },
            { ExistingStats.Luck, "Luck" },
            { ExistingStats.Greed, "Greed" },
            { ExistingStats.Faith, "Faith" },
            { ExistingStats.Perseverance, "Perseverance" },
            { ExistingStats.Occultism, "Occultism" },
            { ExistingStats.SummonLimit, "SummonLimit" },
            { ExistingStats.SentryLimit, "SentryLimit" },
        };

        /// <summary>
        /// The name of each stat as the player reads it.
        /// </summary>
        public static readonly Dictionary<ExistingStats, string> StatName = new Dictionary<ExistingStats, string>
        {
            { ExistingStats.HP, "HP" },
            { ExistingStats.HPRegen, "HP Regen" },
            { ExistingStats.Armor, "Armor" },
            { ExistingStats.MagicArmor, "Magic Armor" },
            { ExistingStats.MoveSpeed, "Move Speed" },
            { ExistingStats.PhysicalPower, "Physical Power" },
            { ExistingStats.MagicPower, "Magic Power" },
            { ExistingStats.AttackSpeed, "Attack Speed" },
            { ExistingStats.CriticalChance, "Critical Chance" },
            { ExistingStats.CriticalDamage, "Critical Damage" },
            { ExistingStats.SpellAcceleration, "Spell Acceleration" },
            { ExistingStats.Gathering, "Gathering" },
            { ExistingStats.Luck, "Luck" },
            { ExistingStats.Greed, "Greed" },
            { ExistingStats.Faith, "Faith" },
            { ExistingStats.Perseverance, "Perseverance" },
            { ExistingStats.Occultism, "Occultism" },
            { ExistingStats.SummonLimit, "Summon Limit" },
            { ExistingStats.SentryLimit, "Sentry Limit" },
        };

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
