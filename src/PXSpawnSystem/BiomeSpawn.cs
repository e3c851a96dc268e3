/*
 * Asset that holds a biome's spawn settings: mob capacity, base spawn rate, a rate curve over how
 * full the biome is, and the mob list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PXSpawnSystem
{
    [CreateAssetMenu(fileName = "BiomeSpawn", menuName = "Spawn/Config", order = 0)]
    public class BiomeSpawn : ScriptableObject
    {
        public int maxCapacity = 0;
        public float baseRate = 0.5f;
        /// <summary>
        /// Default curve runs from 3 at 0 percent full down to 1 at 100 percent.
        /// </summary>
        public AnimationCurve rateCurve = new AnimationCurve(new Keyframe(0, 3), new Keyframe(100, 1));
        public List<MobConfig> mobs = new List<MobConfig>();
    }
}
