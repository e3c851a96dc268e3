using UnityEngine;

namespace AlmeTro.Currency
{
    // An enum that specifies what currency we're working with in our hand methods.
    public enum Currencies
    {
        /// <summary>
        /// Core is the first member, so an unset Currencies value means Core.
        /// </summary>
        Core, Tears, Gold
    }
}
