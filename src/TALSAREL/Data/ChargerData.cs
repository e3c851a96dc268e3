/*
 * Holds the tuning values for a charging enemy as a Unity asset. Init passes the parent AI to Set
 * with ChargerInstance, whose Update compares the target distance against chargeRange.
 */
using UnityEngine;

namespace TALSAREL.Data
{
    [CreateAssetMenu(fileName = "New AI", menuName = "RPG/AI/Charger")]
    public class ChargerData : AIData
    {
        public float chargeRange = 10;

        public float startDelay = 0.5f;
        public float endDelay = 0.5f;
        
        public float preChargeDuration = 1;
        public float chargeDuration = 3;
        public float chargeSpeedMultiplier = 2;

        public bool useScarletFollowerFlip = false;
        
        public override void Init(AI parent)
        {
            Set<Instances.ChargerInstance>(parent);
        }
    }
}
