/*
 * Rolls a chance that grows with one of the hero's stats, and fails outright while that stat is
 * below loyaltyAmount.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using Dravirel.Helpers;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class LoyaltyChanceFilter : Filter
    {
        [Range(0, 100)]
        public float baseChance;
        public float increase;
        public int loyaltyAmount;
        public AlmeTro.RPG.TOSRpg.ExistingStats targetStat;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            var lastLoyaltyStat = AlmeTro.RPG.Hero.Instance.Stats.GetFloatStat(targetStat.ToString()).Current;


            if (lastLoyaltyStat < loyaltyAmount)
            {
                return false;
            }
            
            // Example: stat 30, loyaltyAmount 10 and increase 5 give (30 / 10) * 5 = 15 bonus,
            // which is added to baseChance.
            var bonusChance = (lastLoyaltyStat / loyaltyAmount) * increase;

            return PXDice.GiveMe(baseChance + bonusChance, 2);
        }
    }
}
