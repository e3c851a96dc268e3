/*
 * Serializable data holders for spawning: an event id paired with a spawn flow, an enemy entry
 * with a default limit of 100, and a named hour curve.
 */
#region

using AlmeTro.Talents;
using UnityEngine;

#endregion

namespace GartaRel
{
    [System.Serializable]
    public class ScarletSpawnerEvent
    {
        public string id;
        public ScarletSpawnFlow flow;
    }

    [System.Serializable]
    public class EndlessEntity
    {
        public AlmeTro.Talents.Enemy enemy;
        public int mobLimit = 100;
        public bool unique;
        public string spawnRangeId;
        public int hour;
    }

    [System.Serializable]
    public class EndlessRange
    {
        public string id;
        /// <summary>
        /// The default curve stays flat at 0 from hour 0 to hour 24.
        /// </summary>
        public AnimationCurve hourCurve = new()
        {
            keys = new[]
            {
                new Keyframe(0, 0),
                new Keyframe(24, 0)
            }
        };
    }

    [System.Serializable]
    public class EndlessSpawnable
    {
    }
}
