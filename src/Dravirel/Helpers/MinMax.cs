using System;
using UnityEngine;

namespace Dravirel.Helpers
{
    /// <summary>
    /// A range set in the inspector; GetValue draws a random value inside it.
    /// </summary>
    [Serializable]
    public class MinMax
    {
        public float min;
        public float max;

        /// <summary>
        /// Unity's float Range can return max itself, so both ends are possible.
        /// </summary>
        public float GetValue => UnityEngine.Random.Range(min, max);
    }
}
