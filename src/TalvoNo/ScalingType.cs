/*
 * Scaling bases Static (0), Rarity, Level and Stacks (3).
 */
namespace TalvoNo
{
    public enum ScalingType
    {
        Static,
        Rarity,
        Level,
        Stacks
    }
}
