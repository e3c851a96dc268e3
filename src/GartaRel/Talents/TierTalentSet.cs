/*
 * Stores talents tagged with a tier and an offensive flag, and a scene-wide database that holds
 * offensive and defensive lists plus tier and talent price curves.
 */
using System;
using System.Collections.Generic;
using TalvoNo;
using UnityEngine;

namespace GartaRel.Talents
{
    [Serializable]
    public class TierTalentSet
    {
        public Talent talent;
        public int tier;
        public bool isOffensive;
    }

    public class TalentsDatabase : MonoBehaviour
    {
        public static TalentsDatabase Instance;
        public List<TierTalentSet> offensive;
        public List<TierTalentSet> defensive;
        public AnimationCurve tierPrice;
        public AnimationCurve talentPrice;

        /// <summary>
        /// Both tier properties read the save on every access, so they always reflect the save's
        /// current values.
        /// </summary>
        public static int OffensiveTier => ScarletSave.Instance.currentTalentOffensiveTier;
        public static int DefensiveTier => ScarletSave.Instance.currentTalentDefensiveTier;

        void Awake()
        {
            Instance = this;
        }

    }
    
}
