/*
 * Extension that reorders any List<T> in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravirel.Helpers
{
    public static class PXShuffle
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                // i + 1 because int Random.Range excludes its max, which lets an element stay put.
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
