using System.Collections.Generic;
using UnityEngine;

namespace JALMEFEN.Settings
{
    /// <summary>
    /// A screen size and the refresh rates the screen offers at it.
    /// </summary>
    public class ResolutionOption
    {
        public Resolution Resolution;
        /// <summary>
        /// Starts empty; callers add the rates found for this Resolution.
        /// </summary>
        public List<int> RefreshRates = new List<int>();

        public ResolutionOption(Resolution resolution)
        {
            Resolution = resolution;
        }
    }
}
