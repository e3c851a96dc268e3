namespace AlmeTro.RPG
{
    /// <summary>
    /// This enum determines what the Refresh method does when it runs.
    /// </summary>
    public enum RefreshType
    {
        /// <summary>
        /// Reset is 0, so an unset RefreshType resets.
        /// </summary>
        Reset, Add, Set
    }
}
