/*
 * Holds the tuning values for the Vorax boss, read by VoraxInstance: a drain prefab and curve for
 * the petrified phase, then cooldowns and phase durations for the jump and projectile attacks.
 */
using UnityEngine;

namespace TALSAREL.Data
{
    [CreateAssetMenu(fileName = "New AI", menuName = "RPG/AI/Vorax")]
    public class VoraxData : AIData
    {
        public GameObject drainPrefab;
        /// <summary>
        /// This curve is evaluated at the current corruption level to give the drain count that
        /// ends the petrified state. The result is truncated to an int.
        /// </summary>
        public AnimationCurve drainLimitPerCorruption;
        
        /// <summary>
        /// This cooldown starts alongside each jump or projectile cooldown, so the two attacks
        /// cannot follow each other within this many seconds.
        /// </summary>
        public float globalCooldown = 10;
        public float followMinimumDistance = 10;
        
        [Space]
        public float shakingDuration = 4;
        public float timeToExitPetrified = 2;
        
        [Space]
        public float projectileCooldown = 20;
        public float startProjectileDuration = .25f;
        public float projectileDuration = 2;
        public float endProjectileDuration = .5f;
        
        [Space]
        public float jumpingCooldown = 20;
        public float startJumpDuration = 1;
        public float onAirDuration = 5;
        public float fallingDuration = 2;
        public float endFallingDuration = 2;

        public override void Init(AI parent)
        {
            Set<Instances.VoraxInstance>(parent);
        }
    }
}
