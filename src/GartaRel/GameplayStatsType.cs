/*
 * Stat categories Damage (0), Healing (1) and Protection (2).
 */
namespace GartaRel
{
    public enum GameplayStatsType
    {
        Damage, Healing, Protection
    }
}
