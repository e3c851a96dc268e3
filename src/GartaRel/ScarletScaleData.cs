/*
 * Holds one enemy tier's HP, speed and damage curves and caches their values at a level.
 * ScarletScale.Cache calls Cache for every tier whenever the level changes, so readers use the
 * Cached properties instead of evaluating the curves.
 */
using System;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// How much stronger one tier of enemies gets with the corruption level (values in %).
    /// </summary>
    [Serializable]
    public class ScarletScaleData
    {
        public AnimationCurve hpScale = new AnimationCurve();
        public AnimationCurve speedScale = new AnimationCurve();
        public AnimationCurve damageScale = new AnimationCurve();

        public float CachedHPScale { get; private set; }
        public float CachedSpeedScale { get; private set; }
        public float CachedDamageScale { get; private set; }

        public void Cache(float corruptionLevel)
        {
            CachedHPScale = hpScale.Evaluate(corruptionLevel);
            CachedSpeedScale = speedScale.Evaluate(corruptionLevel);
            CachedDamageScale = damageScale.Evaluate(corruptionLevel);
        }
    }
}
