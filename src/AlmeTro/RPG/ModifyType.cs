namespace AlmeTro.RPG
{
    // These values are used to determine what to do to a value modifier.
    public enum ModifyType
    {
        /// <summary>
        /// Add is 0, so a default ModifyType adds rather than sets.
        /// </summary>
        Add, Sub, Multiply, Set
    }
}
