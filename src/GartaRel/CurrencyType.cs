using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// These are the different types of currency associated with AlmeTro. 
    /// </summary>
    public enum CurrencyType 
    {
        /// <summary>
        /// XP is 0, so an unset CurrencyType means XP, and Gold is 1.
        /// </summary>
        XP, Gold, Nightshard, Bloodgem, MoonPotion, SunPotion, BloodPotion
    }
}
