namespace GartaRel.Skills
{
    /// <summary>
    /// This specifies when a Skill activates as a pickup.
    /// </summary>
    public enum SkillPickupTime
    {
        /// <summary>
        /// Location is 0, so a default pickup activates by location.
        /// </summary>
        Location, Aura
    }
}
