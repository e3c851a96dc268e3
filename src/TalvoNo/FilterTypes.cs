/*
 * Filter kinds valued 0 (ChanceFilter) to 21 (HealStackerFilter) in declaration order, with no
 * aliases.
 */
namespace TalvoNo
{
    public enum FilterTypes
    {
        ChanceFilter,
        CombatCheckFilter,
        EnemyFilter,
        GiftFilter,
        HealthCheckFilter,
        HitboxFilter,
        KillCountFilter,
        KillTimerFilter,
        MovementCheckFilter,
        PerfectClearFilter,
        ShellCheck,
        TalentCheckFilter,
        DaytimeCheckFilter,
        HitHeroCheck,
        DamageFilter,
        CriticalDamageFilter,
        DamageStack,
        LoyaltyChanceFilter,
        LoyaltyWeaponCheckFilter,
        StatFilter,
        SolarReverberationFilter,
        /// <summary>
        /// Add new kinds after this member so the existing values 0 to 21 stay unchanged.
        /// </summary>
        HealStackerFilter
    }
}
