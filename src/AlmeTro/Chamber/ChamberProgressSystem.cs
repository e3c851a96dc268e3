/*
 * Tracks cleared chambers and a took-damage flag behind Instance, which the last instance to wake
 * sets. Each change fires an event; damage listeners must read tookDamage, since their event
 * carries no value.
 */
using UnityEngine;

namespace AlmeTro.Chamber
{
    /// <summary>
    /// Counts the chambers cleared and whether the hero took damage in the current one.
    /// </summary>
    public class ChamberProgressSystem : MonoBehaviour
    {
        public static ChamberProgressSystem Instance;

        public int clearedChambers;
        public bool tookDamage;

        public event IntChamberProgressEventHandler OnIncrement;
        public event VoidChamberEventHandler OnDamageChange;

        private void Awake()
        {
            Instance = this;
        }

        public void Increment(int value)
        {
            // Adds value, not one, and listeners get the new total: at 3, Increment(2) passes 5.
            clearedChambers += value;
            OnIncrement?.Invoke(clearedChambers);
        }

        public void DamageReset()
        {
            tookDamage = false;
            OnDamageChange?.Invoke();
        }

        public void DamageChange()
        {
            tookDamage = true;
            OnDamageChange?.Invoke();
        }
    }
}
