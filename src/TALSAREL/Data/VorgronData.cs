/*
 * Holds the tuning for the Vorgron chase, handed to VorgronInstance. VorgronChasing divides both
 * speeds by 100 before using them as a vertical velocity.
 */
using UnityEngine;

namespace TALSAREL.Data
{
    [CreateAssetMenu(fileName = "New AI", menuName = "RPG/AI/Vorgron")]
    public class VorgronData : AIData
    {
        public float startDistanceFromPlayer = 15;
        public float entryMoveSpeed = 200;
        public float stoppedMoveSpeed = 300;
        
        public override void Init(AI parent)
        {
            Set<Instances.VorgronInstance>(parent);
        }
    }
}
