/*
 * Room kinds; unlike ExitType there is no None, so Biome is the default.
 */
namespace PXWorld
{
    public enum RoomType
    {
        Biome,
        Underground,
        Boss,
        Vendor
    }
}
