/*
 * Room exit kinds, with None at 0 as the default for unset fields.
 */
namespace PXWorld
{
    public enum ExitType
    {
        None,
        SameBiome,
        Underground,
        NextBiome,
        Vendor,
        Boss
    }
}
