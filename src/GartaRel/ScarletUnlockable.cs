/*
 * Counts messages dispatched under a trigger name toward a target, grants currency once the target
 * is reached, and mirrors progress to Steam stats and achievements. Start subscribes the handler
 * and restores saved progress from the save singleton's state map, keyed by trigger name.
 * UpdateSteamStat pushes the count and may unlock the achievement, while PersistStatsToSteam
 * commits those changes separately, so it should run afterwards. UnlockableState is the saved
 * snapshot and ShuffleResult pairs a talent with a shuffle option.
 */
using HeathenEngineering.SteamworksIntegration;
using AlmeTro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JALMEFEN.Language;
using Notion = com.ootii.Messages;

namespace GartaRel
{
    public class ScarletUnlockable : MonoBehaviour
    {
        public Sprite lockedSprite;
        public Sprite completeSprite;
        public string triggerName = "cocotinha";
        public string defaultTitle = "The Defeat of Cocotinha";
        public string defaultDescription = "Defeat 1000 Cocotinhas";
        public int amountToUnlock = 1;
        public int currentAmount = 0;

        /// <summary>
        /// Both texts are looked up by trigger name, with "-description" appended for the
        /// description, falling back to the defaults.
        /// </summary>
        public string Title => Intl.Get(triggerName, defaultTitle);
        public string Description => Intl.Get(triggerName + "-description", defaultDescription);

        /// <summary>
        /// Increments are clamped to amountToUnlock, so once unlocked the count sits exactly at the
        /// target.
        /// </summary>
        public bool unlocked => currentAmount >= amountToUnlock;

        public int goldAmount = 100;

        public int nightShardAmount = 5;

        public UnlockableType type;

        public bool export = true;

        public string desbugadorDeSerializacao;

        public bool completedInThisRun;

        public bool incrementByEventAmount;
        [Header("Rewards")]
        public bool givesGold;
        public bool givesNightshard;
        public int bloodgemAmount;


        [Header("Steam")]
        public IntStatObject steamStat;
        public AchievementObject steamAchievement;

        private void Start()
        {
            // The trigger name is both the message type listened for and the save key used by
            // Load.
            Notion.MessageDispatcher.AddListener(triggerName, OnReceiveEvent);
            Load();
        }
        public void Init()
        {
            // Zeroing first means a missing save entry leaves progress at zero rather than keeping
            // the in-memory value.
            currentAmount = 0;
            Load();
        }

        public void TestUnlock()
        {
            // A null message makes the increment fall back to +1, even when incrementByEventAmount
            // is set.
            OnReceiveEvent(null);
        }
        /// <summary>
        /// Subclass hook, called for every message received while still locked, before the count
        /// changes.
        /// </summary>
        protected virtual void HandleReceiveEvent(Notion.IMessage rmessage) { }
        private void OnReceiveEvent(Notion.IMessage rmessage)
        {
            // Further messages are ignored once unlocked, so rewards are granted only on the
            // transition.
            if (unlocked)
            {
                return;
            }
            //incremento (tem q ser flexivel, as vezes é só +1)
            HandleReceiveEvent(rmessage);
            if (incrementByEventAmount)
            {          
                // With target 10 and count 2, an int payload of 5 gives 7, while a non-int or null
                // payload adds 1.
                if (rmessage?.Data is int i)
                {
                     var eventAmount = i;
                    currentAmount += eventAmount;
                }
                else
                {
                    currentAmount += 1;
                }
            }
            else
            {
                currentAmount += 1;
            }

            // Clamping also absorbs negative payloads: count 3 plus -5 gives 0, and with target
            // 10, count 8 plus 5 gives 10.
            currentAmount = Mathf.Clamp(currentAmount, 0, amountToUnlock);

            // Without a GameManager the target can still be reached, but completedInThisRun and
            // the rewards are skipped, and later messages return early at the unlocked check.
            if(!unlocked || GameManager.Instance == null)
            {
                return;
            }

            completedInThisRun = true;

            if (givesGold)
            {
                GameManager.Instance.gold += goldAmount;
            }

            if (givesNightshard)
            {
                GameManager.Instance.nightShards += nightShardAmount;
            }

            if(bloodgemAmount > 0)
            {
                GameManager.Instance.bloodGem+= bloodgemAmount;
            }

        }

        public UnlockableState ToState()
        {
            var state = new UnlockableState(triggerName, currentAmount);
            return state;
        }


        public void Load()
        {
            if (ScarletSave.Instance != null)
            {
                // A missing save or key leaves currentAmount as it is.
                if (ScarletSave.Instance.unlockableState.ContainsKey(triggerName))
                {
                    var unlockableState = ScarletSave.Instance.unlockableState[triggerName];
                    FromState(unlockableState);
                }
            }
        }

        private void FromState(UnlockableState state)
        {
            if (state != null)
            {
                currentAmount = state.currentAmount;
            }
        }

        public void UpdateSteamStat()
        {
            // The stat receives the clamped count, and the achievement is only unlocked if it
            // isn't already achieved.
            if(steamStat != null && SteamSettings.Initialized)
            {
                steamStat.SetIntStat(currentAmount);
            }

            if (unlocked && SteamSettings.Initialized)
            {
                if(steamAchievement != null && !steamAchievement.IsAchieved)
                {
                    steamAchievement.Unlock();
                }
            }

        }

        public static void PersistStatsToSteam()
        {
            if (SteamSettings.Initialized)
            {
                // Commits the stat and achievement changes made by UpdateSteamStat to Steam.
                Steamworks.SteamUserStats.StoreStats();
            }
        }

    }


    [System.Serializable]
    public class UnlockableState
    {
        public string id;
        public int currentAmount;

        public UnlockableState(string id, int currentAmount)
        {
            this.id = id;
            this.currentAmount = currentAmount;
        }

        public UnlockableState()
        {
        }
    }


    [System.Serializable]
    public class ShuffleResult
    {
        public TalvoNo.Talent talent;
        public ShufflePossibilities shuffle;

        public ShuffleResult(TalvoNo.Talent talent, ShufflePossibilities shuffle)
        {
            this.talent = talent;
            this.shuffle = shuffle;
        }
    }
}
