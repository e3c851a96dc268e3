using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using PXSpawnSystem;
using Dravirel.Helpers;
using AlmeTro.Talents;
using UnityEngine;
using Sequence = DG.Tweening.Sequence;

namespace PXSpawnSystem
{
    /// <summary>
    /// Keeps the biome's mobs topped up to config.maxCapacity. Each spawn is a weighted draw from
    /// config.mobs, placed at a point the SpawnFinder returns.
    /// </summary>
    public class SpawnManager : MonoBehaviour
    {
        public static float DistanceToDespawn = 70f;

        public BiomeSpawn config;

        public int startAmount = 10;

        //MOB SELECTS - BASED ON RULES IN THE BIOME
        public List<AlmeTro.Talents.Enemy> spawnedMobs = new List<AlmeTro.Talents.Enemy>();
        List<int> mobPool = new List<int>();
        List<MobConfig> mobSource = new List<MobConfig>();
        
        //SPAWN POINT SELECTS - BASED ON THE SPAWNER COMPONENT
        public bool searchingSpawnPoint = false;
        SpawnFinder _spawnFinder;

        private PXTimer _spawnTimer = new PXTimer();
        
        IEnumerator Start()
        {
            if (config != null)
            {
                // Polls once a frame until an object tagged "SpawnFinder" with that component
                // exists. No spawn starts before then.
                do
                {
                    var spwFinder = GameObject.FindGameObjectWithTag("SpawnFinder");
                    if (spwFinder != null)
                    {
                        _spawnFinder = spwFinder.GetComponent<SpawnFinder>();
                    }

                    yield return null;
                } while (_spawnFinder == null);

                FillMobPool(); //we fill the pool first
                
                for (int i = 0; i < startAmount; i++)
                {
                    if (mobPool.Count > 0) //how many people the biome has
                    {
                        _spawnTimer.StartTimer(GetSpawnCooldown());

                        // mobPool holds each mobSource index once per point of chance, so a
                        // uniform draw is weighted by chance. Chances 3 and 1 give 4 entries, and
                        // the first mob is drawn 3 times in 4.
                        var mobIndex = mobPool[PXDice.Range(0, mobPool.Count)]; //finding an index of the mob we want to spawn
                        var mob = mobSource[mobIndex]; //setting it up in memory

                        // Update starts no new spawn while this is set. OnSpawnResult clears it.
                        searchingSpawnPoint = true;
                        _spawnFinder.StartFinding(mob.mobPrefab, OnSpawnResult);
                    }
                }
            }
            else
            {
                yield return null;
            }
           
        }

        IEnumerator MobPrePool()
        {
            for (int index = 0; index < mobSource.Count; index++)
            {
                var mob = mobSource[index];
                // One pooled instance per 5 points of chance, clamped to 1..20. Chance 37 gives 7
                // and chance 2 gives 1.
                var poolAmount = Mathf.Clamp(Mathf.FloorToInt(mob.chance / 5f), 1, 20);

                for (int i = 0; i < poolAmount; i++)
                {
                    // Each step yields a frame, so the warm-up is spread over many frames. The
                    // instance is placed far from play.
                    var instance = LeanPool.Spawn(mob.mobPrefab, new Vector3(-30000, -30000, 0), Quaternion.identity);
                    yield return null;

                    instance.SetActive(false);
                    yield return null;
                    LeanPool.Despawn(instance, 1);
                    yield return null;
                }

                yield return null;
            }
        }

        void FillMobPool()
        {
            mobSource.Clear();
            mobPool.Clear();

            foreach (var m in config.mobs)
            {
                // Only entries whose prefab has an Enemy component enter mobSource. The indices in
                // mobPool refer to this filtered list.
                if (m == null || m.mobPrefab == null) continue;

                if (m.mobPrefab.GetComponent<Enemy>() == null) continue;

                
                mobSource.Add(m);
            }

            for (int i = 0; i < mobSource.Count; i++)
            {
                var m = mobSource[i];
                if (m == null) continue;
                
                // A chance of zero or less adds no entries, so that mob is never drawn. If every
                // chance is zero, the pool is empty and nothing spawns.
                for (int j = 0; j < m.chance; j++)
                {
                    mobPool.Add(i);
                }
            }
            
            PXShuffle.Shuffle(mobPool);
        }
        
        void Update()
        {
            if (config == null) return;
            
            if (_spawnFinder != null && !searchingSpawnPoint && !_spawnTimer.IsRunning) //If we are in loaded, not searching anything and our cooldown ticket is lesser or equals to zero
            {
                // No spawn is started at or above capacity. Despawn frees a slot.
                if (spawnedMobs.Count >= config.maxCapacity)
                {
                    return;
                }
                
                SpawnLogic();
            }
        }
        
        void SpawnLogic()
        {
            if (mobPool.Count > 0) //how many people the biome has
            {
                _spawnTimer.StartTimer(GetSpawnCooldown());

                var mobIndex = mobPool[PXDice.Range(0, mobPool.Count)]; //finding an index of the mob we want to spawm
                var mob = mobSource[mobIndex]; //setting it up in memory

                searchingSpawnPoint = true;
                _spawnFinder.StartFinding(mob.mobPrefab, OnSpawnResult); //we will search somewhere to have a good point to spawn the mob (around the player, not too close and not too far)
            }
        }




        /// <summary>
        /// The cooldown shrinks as the curve rises. The curve is read with fill in percent
        /// (0..100). With 5 of 20 live, baseRate 2 and a curve value of 0.5, that is 25% and 4
        /// seconds.
        /// </summary>
        float GetSpawnCooldown()
        {
            var max = (float)config.maxCapacity;
            var liveSpawns = (float) spawnedMobs.Count;

            var percentageCapacity = (liveSpawns / max) * 100;
            
            return config.baseRate / config.rateCurve.Evaluate(percentageCapacity);
        }


        void OnSpawnResult(GameObject mob, Vector2 position)
        {
            // Cleared even when no point was found (mob is null), so Update tries again once the
            // cooldown ends.
            searchingSpawnPoint = false;
            if (mob != null)
            {
                var go = LeanPool.Spawn(mob, position, Quaternion.identity).GetComponent<AlmeTro.Talents.Enemy>();
                spawnedMobs.Add(go);
            }
        }

        /// <summary>
        /// Returns the object to the pool and drops every tracked mob with this pk from the
        /// capacity count.
        /// </summary>
        public void Despawn(int pk, GameObject mob)
        {
            LeanPool.Despawn(mob);
            spawnedMobs.RemoveAll((m) => m.pk == pk);
        }
    }
}
