namespace AlmeTro.RPG
{
    // Used to specify if we are adding or subtracting a rate.
    public enum RateChange
    {
        /// <summary>
        /// AddRate is 0, so an unset RateChange adds.
        /// </summary>
        AddRate, SubRate
    }
}
