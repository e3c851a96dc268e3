/*
 * Converts one of the loyalty stats into a bonus: it counts the whole units of that stat and
 * multiplies the count by a fixed increase per unit.
 */
using System;
using Dravirel;
using UnityEngine;
using GartaRel.Masteries;
using GartaRel.Talents;

namespace GartaRel.Masteries
{   
    [Serializable]
    public class MasteryScaling
    {
        public int unit = 1;

        public float perUnitIncrease;

        public float GetCurrentValue(MasteryScalingPaths pathScale)
        {
            switch (pathScale)
            {
                case MasteryScalingPaths.Faith:
                    // The unit count is clamped to 0–999 before flooring. With faith 25, unit 10
                    // and an increase of 1.5, the count is 2 and the result is 3.
                    return Mathf.FloorToInt(Mathf.Clamp(LoyaltySystem.Instance.GetFaithStat() / unit,0, 999)) * perUnitIncrease;
                
                case MasteryScalingPaths.Perseverance:
                    return Mathf.FloorToInt(Mathf.Clamp(LoyaltySystem.Instance.GetPerseveranceStat() / unit,0, 999)) * perUnitIncrease;
                
                case MasteryScalingPaths.Occultism:
                    return Mathf.FloorToInt(Mathf.Clamp(LoyaltySystem.Instance.GetOccultismStat() / unit,0, 999)) * perUnitIncrease;
                
                default:
                    // Any other path gives no bonus.
                    return 0f;
            }
        }
    }
}
