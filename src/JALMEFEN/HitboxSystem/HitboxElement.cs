namespace JALMEFEN.HitboxSystem
{
    #region Enums

    /// <summary>
    /// This enum provides Type data for a HitboxFilter
    /// </summary>
    public enum HitboxElement
    {
        /// <summary>
        /// Base is an alias of None, so both have the value 0 and compare equal.
        /// </summary>
        None, Blood, Dark, Fire, Ice, Nature, Sacred, Physical, Magical, Faith, Perseverance, Occultism, Base = None
    }

    #endregion
}
