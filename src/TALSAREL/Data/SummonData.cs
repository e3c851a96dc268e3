/*
 * Holds the tuning values for a summoning enemy as a Unity asset. Init passes the parent AI to Set
 * with SummonInstance, which reads the prefab, timings, cooldown, limit and ring bounds.
 */
using TALSAREL.Instances;
using UnityEngine;

namespace TALSAREL.Data
{
    [CreateAssetMenu(fileName = "New AI", menuName = "RPG/AI/Summon")]
    public class SummonData : AIData
    {
        public GameObject summonPrefab;

        public float startDelay = 0.5f;
        public float summoningDuration = 0.5f;
        public float endDelay = 0.5f;
        
        public float summoningCooldown = 5;
        public int summonLimit = 5;
        
        /// <summary>
        /// These are the inner and outer bounds for placing this enemy around the target when it
        /// spawns, and they are also passed to Summoning.
        /// </summary>
        public float minimumDistance = 2.5f;
        public float maximumDistance = 5;
        
        public override void Init(AI parent)
        {
            Set<Instances.SummonInstance>(parent);
        }
    }
}
