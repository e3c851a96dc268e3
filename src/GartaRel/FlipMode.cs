using UnityEngine;
using System;
using SensorToolkit;

namespace GartaRel
{
    /// <summary>
    /// This Enum provides a way to specify in the inspector how to flip the character.
    /// </summary>
    public enum FlipMode
    {
        /// <summary>
        /// Position is the only member, so every FlipMode value, including the default, is
        /// Position.
        /// </summary>
        Position
    }
}
