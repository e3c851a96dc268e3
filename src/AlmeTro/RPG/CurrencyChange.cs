namespace AlmeTro.RPG
{
    // Provides the type of Currency Change
    public enum CurrencyChange
    {
        /// <summary>
        /// Add is 0, so a default-initialised CurrencyChange means Add, not Set.
        /// </summary>
        Add, Subtract, Set
    }
}
