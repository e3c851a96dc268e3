namespace AlmeTro.RPG
{
    /// <summary>
    /// Indicates whether we want our modification of xp as a method of numerical addition or rate.
    /// </summary>
    public enum XpModifierType
    {
        /// <summary>
        /// Multiply shares Rate's value, so the two compare equal and a switch cannot list both.
        /// </summary>
        Rate, Add, Multiply = Rate
    }
}
