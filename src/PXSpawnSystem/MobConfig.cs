/*
 * Describes one spawnable mob: its prefab, spawn weight, pool size and the corruption level and
 * events tied to it. CreatePool makes a new scene object with a Lean pool for the prefab and
 * preloads poolsize instances in batches.
 */
using System.Collections.Generic;
using Lean.Pool;
using UnityEngine;

namespace PXSpawnSystem
{
    [System.Serializable]
    public class MobConfig
    {
        public GameObject mobPrefab;

        /// <summary>
        /// Weight from 0 to 100; 0 never enters the weighted list.
        /// </summary>
        [Range(0, 100)] public int chance = 0;

        public int poolsize = 30;

        public int minimumCorruptionLevel = 0;
        public List<string> possibleEvents = new List<string>();

        public void CreatePool()
        {
            LeanGameObjectPool pool = new GameObject().AddComponent<LeanGameObjectPool>();
            pool.name = "MobPool";
            pool.Prefab = mobPrefab;
            pool.Preload = poolsize;
            pool.Warnings = false;
            pool.PreloadBatched();
        }
    }
}
