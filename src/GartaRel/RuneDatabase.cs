using System;
using System.Collections.Generic;
using TalvoNo;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// A rune and the unlockable that opens it (none: always open).
    /// </summary>
    [Serializable]
    public class RuneRecord
    {
        public Talent rune;
        public ScarletUnlockable unlockable;

        public bool IsUnlocked()
        {
            // No unlockable means the rune is always available.
            if (unlockable == null)
            {
                return true;
            }

            // Load runs before every read of unlocked.
            unlockable.Load();
            return unlockable.unlocked;
        }
    }

    /// <summary>
    /// Every rune of the game.
    /// </summary>
    public class RuneDatabase : MonoBehaviour
    {
        public static RuneDatabase Instance;

        public List<RuneRecord> runes = new List<RuneRecord>();

        private void Awake()
        {
            // The last RuneDatabase to wake becomes the instance.
            Instance = this;
        }
    }
}
