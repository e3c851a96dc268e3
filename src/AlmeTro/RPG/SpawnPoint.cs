namespace AlmeTro.RPG
{
    /// <summary>
    /// This enum allows us to design the logic of a talent to spawn in a different place.
    /// </summary>
    public enum SpawnPoint
    {
        /// <summary>
        /// Any is 0 and is the value of an unset SpawnPoint field.
        /// </summary>
        Any, Caster, Target
    }
}
