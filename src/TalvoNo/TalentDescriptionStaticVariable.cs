/*
 * Replaces a placeholder in talent description text with a number chosen by talent level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalvoNo
{
    [Serializable]
    public class TalentDescriptionStaticVariable
    {
        public string variable;
        public List<float> value = new List<float>();
        private float _cache;

        public string Parse(string source, int level, bool flat = false)
        {
            // A level out of range is pulled back to the nearest index: with values [10, 15, 20],
            // level 5 becomes 2 and gives 20.
            level = Mathf.Clamp(level, 0, value.Count - 1);
            if (!flat)
            {
                if (level < value.Count)
                {
                    _cache = value[level];
                }
            }
            else
            {
                _cache = value[0];
            }

            // Replaces every occurrence of the placeholder. "0.#" keeps at most one decimal, so
            // 12.75 becomes "12.8", and the current culture sets the decimal separator.
            return source.Replace(variable, _cache.ToString("0.#", System.Globalization.CultureInfo.CurrentCulture));
        }
    }
}
