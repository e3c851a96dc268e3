/*
 * Holds the list of unlockable prefabs and a list of spawned copies of them. IsUnlockableUnlocked
 * reads the prefab entries directly and loads each one's state before checking it. Save and
 * SendUpdatesToSteam work only on the copies that Track creates, so they do nothing until Track
 * has run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaRel
{
    public class UnlockableDatabase : MonoBehaviour
    {
        public static UnlockableDatabase Instance;

        public List<ScarletUnlockable> unlockables = new List<ScarletUnlockable>();

        public List<ScarletUnlockable> unlockablesInstance = new List<ScarletUnlockable>();

        public void Awake()
        {
            Instance = this;
        }

        public bool IsUnlockableUnlocked(string id)
        {
            // Matches on triggerName, and the first match wins; null entries are skipped, and an
            // unknown id returns false.
            var unlockable = unlockables.FirstOrDefault(u => u != null && u.triggerName == id);
            if (unlockable != null)
            {
                unlockable.Load();
                return unlockable.unlocked;
            }

            return false;
        }

        // Track
        public void Track()
        {
            // Each call instantiates and appends a fresh copy of every prefab without clearing
            // earlier copies.
            foreach (var u in unlockables)
            {
                var uInst = Instantiate(u.gameObject);
                unlockablesInstance.Add(uInst.GetComponent<ScarletUnlockable>());
            }
        }

        public void Save()
        {
            foreach (var u in unlockablesInstance)
            {
                if (u != null)
                {
                    ScarletSave.Instance.SaveUnlockable(u.ToState());
                }
            }
        }

        public void SendUpdatesToSteam()
        {
            foreach (var u in unlockablesInstance)
            {
                if (u != null)
                {
                    u.UpdateSteamStat();
                }
            }
            // Stats for each unlockable are set first, then persisted in a single call.
            ScarletUnlockable.PersistStatsToSteam();
        }
    }
}
