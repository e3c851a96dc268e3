/*
 * Picks which luck rate to change: DropRate (0) or CollectRate (1).
 */
namespace AlmeTro.RPG
{
    public enum LuckChange
    {
        DropRate, CollectRate
    }
}
