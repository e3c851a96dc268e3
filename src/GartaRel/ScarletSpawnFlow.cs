/*
 * Holds one wave's spawn settings as an asset made in the editor: which mobs may appear, how fast
 * they spawn, how many to keep alive and how long the wave lasts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaRel
{
    [CreateAssetMenu (fileName = "New SpawnFlow", menuName = "SpawnFlow")]
    public class ScarletSpawnFlow : ScriptableObject
    {
        public List<PXSpawnSystem.MobConfig> mobConfig;
        public float baseRate = .1f;
        /// <summary>
        /// The spawner divides baseRate by flowCurve, sampled at the wave timer's normalized time,
        /// and by towardsDesiredAmountCurve, sampled at the live mob count.
        /// </summary>
        public AnimationCurve flowCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(50, 2), new Keyframe(100, 1.5f));
        public AnimationCurve towardsDesiredAmountCurve = new AnimationCurve(new Keyframe(0, 3), new Keyframe(100, .5f));
        
        public int desiredAmount = 30;
        public int numberOfMobsToBeSpawnedTogether = 2;
        public float flowDurationInSeconds = 30;
    }
}
