/*
 * Three effect modes: Increase (0), Decrease (1) and Set (2).
 */
namespace AlmeTro.RPG
{
    public enum EffectType
    {
        Increase, Decrease, Set
    }
}
