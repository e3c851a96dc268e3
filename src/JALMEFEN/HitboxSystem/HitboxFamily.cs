namespace JALMEFEN.HitboxSystem
{
    #region Enums

    /// <summary>
    /// This enum provides Type data for a HitboxFilter
    /// </summary>
    public enum HitboxFamily
    {
        /// <summary>
        /// Normal is 0 and is what an unset HitboxFamily holds.
        /// </summary>
        Normal, Projectile, Area, Effect
    }

    #endregion
}
