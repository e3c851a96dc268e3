/*
 * On its Health's pre-death event it rolls PXDice.GiveMe with chance 3. When the roll succeeds and
 * the current map id is "plaguelands", it spawns a pooled necroticWater object at its position.
 */
using Lean.Pool;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class NecroticThrower : MonoBehaviour
    {
        public GameObject necroticWater;
        private Health _health;
        private float chance = 3;

        void Start()
        {
            _health = GetComponent<Health>();

            // Subscribed in Start, so a Health component must be on the same object by then.
            _health.OnPreDeathProcessing += HealthOnOnPreDeath;
        }

        private void HealthOnOnPreDeath()
        {
            // Any failed check skips the spawn: a failed roll, a missing scale or map, or a
            // different map id.
            if (!PXDice.GiveMe(chance) || ScarletScale.Instance == null || ScarletScale.Instance.currentMap == null || ScarletScale.Instance.currentMap.id != "plaguelands")
            {
                return;
            }
            
            LeanPool.Spawn(necroticWater, transform.position, Unity.Mathematics.quaternion.identity);

        }
    }
}
