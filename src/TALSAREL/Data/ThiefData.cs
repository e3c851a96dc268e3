/*
 * Holds the steal tuning values for a thief enemy. Init passes the parent AI to Set with
 * ThiefInstance, which switches to Stealing inside stealRange.
 */
using UnityEngine;

namespace TALSAREL.Data
{
    [CreateAssetMenu(fileName = "New AI", menuName = "RPG/AI/Thief")]
    public class ThiefData : AIData
    {
        public float stealRange = 5;
        public float stealSpeedMultiplier = 1;
        public float stealingPercentage = 10;
        public float maxDuration = 15;
        
        public override void Init(AI parent)
        {
            Set<Instances.ThiefInstance>(parent);
        }
    }
}
