using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// These are Loot Tiers and are used to determine how rare a drop is. 
    /// </summary>
    public enum LootTier
    {
        /// <summary>
        /// Values follow declaration order, from Common 0 to General 3.
        /// </summary>
        Common, Elite, Boss, General
    }
}
