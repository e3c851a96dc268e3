/*
 * Drops loot when an enemy dies. On OnPreDeath it rolls the shared tier table from
 * ScarletLootConfig, then this enemy's own table, and can add a blood gem. Each category is a
 * LootClassConfig. Its Init expands the weighted entries into a shuffled pool. At drop time, one
 * roll, scaled by the hero's Luck, decides whether the category drops, and a random pool entry
 * decides what. Every spawned copy of one drop shares one random point within spread of the enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using Dravirel.Helpers;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.Math;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class ScarletLoot : MonoBehaviour
    {
        public LootTier tier;

        private Health _health;
        public float spread = 1;

        public MobLootConfig _lootConfig;
        
        string bloodGemObjectName = "BloodGemFragment";
        
        void Start()
        {
            _health = GetComponent<Health>();
            _health.OnPreDeath += HealthOnOnDeath;
            
            // The pools must be built before the first death, or HasLoot finds them empty.
            _lootConfig.Init();
        }
        
        private void HealthOnOnDeath()
        {
            try
            {
                // Deaths more than 300 units from the hero drop nothing.
                if (Vector2.Distance(Hero.Instance.transform.position, transform.position) > 300)
                {
                    return;
                }
                var lootConfig = ScarletLootConfig.Instance.mobLootConfig.FirstOrDefault(m => m.tier == tier);
                if (lootConfig != null)
                {
                    SpawnDropable(lootConfig.xp);
                    SpawnDropable(lootConfig.gold);
                    SpawnDropable(lootConfig.nightShard);
                    SpawnDropable(lootConfig.others);
                }
                
                SpawnDropable(_lootConfig.xp);
                
                // This enemy's own night shards drop only while TimeCounter reports night.
                if (TimeCounter.Instance.IsNight)
                {
                    SpawnDropable(_lootConfig.nightShard);   
                }

                SpawnDropable(_lootConfig.others);
                SpawnDropable(_lootConfig.chest);
                SpawnDropable(_lootConfig.items);
                
                SpawnDropable(_lootConfig.gold);
                
                try
                {
                    // A blood gem roll needs more than one entry in the others list. The roll uses
                    // the others category's chance and then looks up the entry by name.
                    if (_lootConfig.others.xp != null && _lootConfig.others.xp.Count > 1)
                    {
                        SpawnBloodGem(_lootConfig.others);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
                
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// A drop needs the category roll to pass and a non-empty pool. The pickup count comes from
        /// the chosen entry's range. The float comparison rounds fractional counts up, for example
        /// 2.5 gives i = 0, 1 and 2, so three pickups.
        /// </summary>
        private void SpawnDropable(LootClassConfig config)
        {
            if (config.HasLoot)
            {
                Vector2 area = PXMath.RandomRadiusPoint(spread);
                Vector2 spawnPos = new Vector2(area.x + transform.position.x, area.y + transform.position.y);
                LootData loot = config.Loot;
                if (loot.pickUp == null)
                {
                    return;
                }

                float size = loot.range.GetValue;
                for (int i=0;i<size; i++)
                {
                    GameObject drop = LeanPool.Spawn(loot.pickUp, spawnPos, Quaternion.identity);
                    var xp = drop.GetComponent<XPPickUp>();

                    // Pooled XP pickups are activated and re-initialized, since LeanPool may hand
                    // back a previously used instance.
                    if (xp != null)
                    {
                        xp.activated = true;
                        xp.Init();
                    }
                }
            }
        }

        /// <summary>
        /// Like SpawnDropable, except that the entry is chosen by the pickup's object name instead
        /// of at random, and the XP pickup is only activated.
        /// </summary>
        private void SpawnBloodGem(LootClassConfig config)
        {
            if (config.HasLoot)
            {
                Vector2 area = PXMath.RandomRadiusPoint(spread);
                Vector2 spawnPos = new Vector2(area.x + transform.position.x, area.y + transform.position.y);
                LootData loot = config.GetLootByObjectName(bloodGemObjectName);
                if (loot.pickUp == null)
                {
                    return;
                }

                float size = loot.range.GetValue;
                for (int i=0;i<size; i++)
                {
                    GameObject drop = LeanPool.Spawn(loot.pickUp, spawnPos, Quaternion.identity);
                    var xp = drop.GetComponent<XPPickUp>();

                    if (xp != null)
                    {
                        xp.activated = true;
                    }
                }
            }
        }
    }

    [Serializable]
    public class LootConfig
    {
        public GameObject loot;
        [Range(0, 100)]
        public float chance;
    }

    [Serializable]
    public class MobLootConfig
    {
        public LootTier tier;
        
        public LootClassConfig xp = new LootClassConfig();
        public LootClassConfig gold = new LootClassConfig();
        public LootClassConfig nightShard = new LootClassConfig();
        public LootClassConfig others = new LootClassConfig();
        public LootClassConfig chest = new LootClassConfig();
        public LootClassConfig items = new LootClassConfig();

        public void Init()
        {
            xp.Init();
            gold.Init();
            nightShard.Init();
            others.Init();
            chest.Init();
            items.Init();
        }
        
    }

    [Serializable]
    public class LootClassConfig
    {
        public float generalChance = 0;

        /// <summary>
        /// Luck multiplier, 1 + Luck/60. Example: Luck 30 gives 1.5. It is 1 when no hero or stats
        /// exist.
        /// </summary>
        public float Luck
        {
            get
            {
                if (Hero.Instance != null && Hero.Instance.Stats != null)
                {
                    return 1 + Hero.Instance.Stats.GetFloatStat("Luck").Current / 60;
                }

                return 1;
            }
        }
        
        /// <summary>
        /// The drop chance is scaled by Luck, so a generalChance of 20 with Luck 30 is passed as
        /// 30.
        /// </summary>
        public bool HasLoot => PXDice.GiveMe(generalChance * Luck) && _pool.Count > 0;
        /// <summary>
        /// Because each entry appears in the pool as many times as its chance, this uniform index
        /// is a weighted pick.
        /// </summary>
        public LootData Loot => _pool[PXDice.Range(0, _pool.Count)];

        public LootData GetLootByObjectName(string name)
        {
            return _pool.FirstOrDefault(l => l != null && l.pickUp != null && l.pickUp.name == name);
        }

        /// <summary>
        /// Serialized source entries that Init expands into the private pool.
        /// </summary>
        public List<LootData> xp = new List<LootData>();

        private List<LootData> _pool = new List<LootData>();

        /// <summary>
        /// Each valid entry is added chance times. Example: A with chance 3 and B with chance 1
        /// give a 4-slot pool, so A is picked 3 times in 4. A chance of 0 never appears. Each call
        /// appends again, so Init should run once per instance.
        /// </summary>
        public void Init()
        {
            foreach (var lootData in xp.Where(d => d != null && d.pickUp != null))
            {
                for (int i = 0; i < lootData.chance; i++)
                {
                    _pool.Add(lootData);
                }
            }
            
            PXShuffle.Shuffle(_pool);
        }
    }

    [Serializable]
    public class LootData
    {
        public GameObject pickUp;

        /// <summary>
        /// Integer weight for Init, and the number of pool slots the entry gets.
        /// </summary>
        [Range(0, 100)]
        public int chance;

        /// <summary>
        /// How many copies one drop spawns.
        /// </summary>
        public MinMax range;
    }
}
