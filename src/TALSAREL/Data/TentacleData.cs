/*
 * Holds the tuning values for a tentacle enemy, handed to TentacleInstance through Set.
 * attackingRange decides between attacking and wandering, and the distance pair bounds the spawn
 * placement.
 */
using TALSAREL.Instances;
using Unity.Mathematics;
using UnityEngine;

namespace TALSAREL.Data
{
    [CreateAssetMenu(fileName = "New AI", menuName = "RPG/AI/Tentacle")]
    public class TentacleData : AIData
    {
        public float attackingRange = 10;
        
        
        public float startDelay = 0.5f;
        public float attackDuration = 0.5f;
        public float endDelay = 0.5f;
        
        public float minimumDistance = 7.5f;
        public float maximumDistance = 15;
        
        /// <summary>
        /// When this is false, TentacleInstance.Spawn leaves the spawned position unchanged.
        /// </summary>
        public bool useSmartSpawn = true; 
        
        public override void Init(AI parent)
        {
            Set<TentacleInstance>(parent);
        }
    }
}
