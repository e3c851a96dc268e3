namespace JALMEFEN.HitboxSystem
{
    #region Enums

    /// <summary>
    /// This enum provides Type data for a HitboxFilter
    /// </summary>
    public enum HitboxFaction
    {
        /// <summary>
        /// DontApply is 0, so an unset faction is DontApply.
        /// </summary>
        DontApply, Loyalty, Cursed, Smith, Templar, Priest, Elementalist,Necromancer, Paladin, Bloodmancer, Engineer, Alchemist 
    }

    #endregion
}
