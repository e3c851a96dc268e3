using UnityEngine;
using SensorToolkit;

namespace GartaRel
{
    /// <summary>
    ///  These are the different values that the facing property can be.
    /// </summary>
    public enum FacingDirections
    {
        /// <summary>
        /// The type name is FacingDirections, plural, not the file name; Right is the default.
        /// </summary>
        Right, Left
    }
}
