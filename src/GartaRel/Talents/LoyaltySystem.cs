/*
 * Tracks which loyalty entries the hero has activated through owned talents, and queues ally
 * missions for them. Start waits for the hero, subscribes to its talent add and remove events,
 * runs one activation pass, and then starts a loop. Every few minutes that loop spawns the next
 * queued mission if no mission is running. An activation pass turns each matching loyalty on once
 * and queues its NPC prefab. It also queues the engineer mission once the hero holds three fusion
 * talents. The remaining helpers read the Faith, Perseverance and Occultism stats and report the
 * lowest or highest of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Stats;
using TalvoNo;
using GartaRel.Allies.Mission;
using AlmeTro.RPG;
using UnityEngine;
using com.ootii.Messages;
using Dravirel.Helpers;
using TMPro;

namespace GartaRel.Talents
{
    [Serializable]
    public class Loyalty
    {
        /// <summary>
        /// Set to true during activation; nothing in this class sets it back to false.
        /// </summary>
        public bool Active;
        public Mastery Mastery;
        public TalentSubtype type;
        public AllyMission NpcPrefab;
    }
    
    public class LoyaltySystem : MonoBehaviour
    {
        public static LoyaltySystem Instance;
        public List<Loyalty> Loyalties = new List<Loyalty>();
        /// <summary>
        /// Given in minutes and multiplied by 60 where used, so the defaults give waits of 180 to
        /// 300 seconds.
        /// </summary>
        [SerializeField] private float minimumNpcDelay = 3;
        [SerializeField] private float maximumNpcDelay = 5;
        
        private FloatStat _faithStat;
        private FloatStat _perseveranceStat;
        private FloatStat _occultismStat;

        TalentProxy heroProxy;

        public bool temporalFlaw;
        public bool finalConcentration;
        public bool powerFlux;

        /// <summary>
        /// Prefabs waiting to spawn; an entry is removed when it is instantiated.
        /// </summary>
        public List<AllyMission> missionPipeline = new List<AllyMission>();
        
        private AllyMission _currentNPC;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second instance destroys its whole GameObject, not just this component.
                Destroy(this.gameObject);
            }
        }

        IEnumerator Start()
        {
            yield return new WaitUntil(() => AlmeTro.RPG.Hero.Instance != null);
            heroProxy = AlmeTro.RPG.Hero.Instance.TalentProxy;

            heroProxy.OnAddTalent += LoyaltySystem_OnAddTalent;
            heroProxy.OnRemoveTalent += LoyaltySystem_OnRemoveTalent;

            // Waits one more frame after subscribing before the first activation pass.
            yield return 0;

            LoyaltySystem_OnAddTalent();
            StartCoroutine(NpcEvaluate());
        }

        void LoyaltySystem_OnAddTalent()
        {
            // Qualifying talents are all weapons, plus fusions whose subtype is not None, Loyalty
            // or Cursed; ToList takes a snapshot before the loop runs.
            foreach (var talent in heroProxy.talents.Where(t => t != null && (t.talentType == TalentType.Weapon ||  (t.talentType == TalentType.Fusion && t.talentSubType != TalentSubtype.None && t.talentSubType != TalentSubtype.Loyalty && t.talentSubType != TalentSubtype.Cursed))).ToList())
            {
               // A talent matches through either its subtype or its extra type; only the first
               // matching entry is used.
               var loyalty = Loyalties.FirstOrDefault(l => l.type == talent.talentSubType || l.type == talent.talentExtraType);
                if (loyalty == null) continue;
                // Skipping entries that are already active means each loyalty queues at most one
                // mission.
                if (loyalty.Active) continue;
                loyalty.Active = true;
                
                // On the scarletbridge map the loyalty still becomes active, but no mission is
                // queued for it.
                if(ScarletScale.CurrentMapId == "scarletbridge") continue;
                missionPipeline.Add(loyalty.NpcPrefab);
            }

            // The flag limits the engineer to one queueing; it needs three or more fusion talents,
            // so two are not enough.
            if (!_engineerAdded)
            {
                var engineer = Loyalties.FirstOrDefault(l => l.type == TalentSubtype.Engineer);
                if (engineer != null && heroProxy.talents.Count(t => t != null && t.talentType == TalentType.Fusion) >= 3)
                {
                    missionPipeline.Add(engineer.NpcPrefab);
                    _engineerAdded = true;
                }
            }
            
            // Sent after every pass, even when nothing changed.
            MessageDispatcher.SendMessage("UpdateMastery", 0f);
        }

        IEnumerator NpcEvaluate()
        {
            yield return new WaitForSeconds(PXDice.Range(minimumNpcDelay * 60, maximumNpcDelay * 60));
            while (true)
            {
                if (missionPipeline.Count > 0)
                {
                    // A new mission spawns only when none has spawned yet or the last one has been
                    // disabled.
                    if (_currentNPC == null || !_currentNPC.enabled)
                    {
                       // The engineer mission skips the queue whenever it is waiting.
                       var engineer = missionPipeline.FirstOrDefault(m => m.id == "engineer-mission");
                       if (engineer != null)
                       {
                           _currentNPC = Instantiate(engineer);
                           missionPipeline.Remove(engineer);
                       }
                       else
                       {
                           _currentNPC = Instantiate(missionPipeline[0]);
                           missionPipeline.Remove(missionPipeline[0]);
                           // Shuffling after the first entry is taken makes the next ordinary pick
                           // random among the remaining entries.
                           missionPipeline.Shuffle();
                       }
                    }
                }
                yield return new WaitForSeconds(PXDice.Range(minimumNpcDelay * 60, maximumNpcDelay * 60));
            }
        }
        
        private bool _engineerAdded;

        void LoyaltySystem_OnRemoveTalent()
        {
            var talent = heroProxy.talents.Find(t => t != null && t.talentType == TalentType.Weapon && t.talentSubType != TalentSubtype.None);
        }

        public bool CheckLoyalty(TalentSubtype type)
        {
            var loyalty = Loyalties.FirstOrDefault(l => l.type == type);
            // A type with no matching entry counts as inactive.
            return loyalty != null && loyalty.Active;
        }

        public void UpdateLoyalty()
        {
            _faithStat = Hero.Instance.Stats.GetFloatStat(TOSRpg.ExistingStats.Faith.ToString());
            _perseveranceStat = Hero.Instance.Stats.GetFloatStat(TOSRpg.ExistingStats.Perseverance.ToString());
            _occultismStat = Hero.Instance.Stats.GetFloatStat(TOSRpg.ExistingStats.Occultism.ToString());
        }

        public JALMEFEN.Stats.FloatStat GetLowestLoyalty()
        {
            UpdateLoyalty();

            // Ties resolve in the order Faith, then Perseverance, then Occultism; with all three
            // equal, Faith is returned.
            if (_faithStat.Current <= _perseveranceStat.Current && _faithStat.Current <= _occultismStat.Current)
            {
                return _faithStat;
            }
            else if (_perseveranceStat.Current <= _faithStat.Current && _perseveranceStat.Current <= _occultismStat.Current)
            {
                return _perseveranceStat;
            }
            return _occultismStat;
        }

        public JALMEFEN.Stats.FloatStat GetHighestLoyalty()
        {
            UpdateLoyalty();

            // Uses the same tie order as GetLowestLoyalty: Faith wins over Perseverance, and
            // Perseverance over Occultism.
            if (_faithStat.Current >= _perseveranceStat.Current && _faithStat.Current >= _occultismStat.Current)
            {
                return _faithStat;
            }
            else if (_perseveranceStat.Current >= _faithStat.Current && _perseveranceStat.Current >= _occultismStat.Current)
            {
                return _perseveranceStat;
            }
            return _occultismStat;
        }

        public int GetFaithStat()
        {
            // Each getter refreshes its cached stat before returning the integer value.
            _faithStat = Hero.Instance.Stats.GetFloatStat(TOSRpg.ExistingStats.Faith.ToString());
            return _faithStat.CurrentInt;
        }

        public int GetPerseveranceStat()
        {
            _perseveranceStat = Hero.Instance.Stats.GetFloatStat(TOSRpg.ExistingStats.Perseverance.ToString());
            return _perseveranceStat.CurrentInt;
        }

        public int GetOccultismStat()
        {
            _occultismStat = Hero.Instance.Stats.GetFloatStat(TOSRpg.ExistingStats.Occultism.ToString());
            return _occultismStat.CurrentInt;
        }
    }
}
