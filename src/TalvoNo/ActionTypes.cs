/*
 * Kinds of talent actions, one value per member, running from BasedOnHealthDamageModifier at 0 to
 * CurseLevelModifier at 68. The blank lines only group members and do not affect the numbering.
 */
using JALMEFEN.ActionPipelineSystem;
using GartaRel.Talents;


namespace TalvoNo
{
    public enum ActionTypes
    {
        /// <summary>
        /// BasedOnHealthDamageModifier is 0, so it is the value of any ActionTypes field left
        /// unassigned.
        /// </summary>
        BasedOnHealthDamageModifier,
        BasedOnHealthStatModifier,
        BasedOnProximityHealthModifier,
        Cancel,
        ControlFX,
        CurrencyModifier,
        DamageExtra,
        DamageModifier,
        DamageOverTime,
        Drain,
        ExpModifier,
        Gift,
        HealOnDamage,
        HealthModifier,
        Instantiate,
        IntangibleTimer,
        Log,
        LuckModifier,
        /// <summary>
        /// Alphabetical order ends here; sorting the list would renumber this member and every
        /// member after it.
        /// </summary>
        HealthOnKillCount,
        Refresh,
        RemoveTalent,
        Retaliate,
        RetaliateShell,
        ShellGain,
        NonRegularSkill,
        SkillAction,
        SpecialModifier,
        StatModifier,
        BatMode,
        SummonAction,
        BatImprovement,
        HealOverTime,
        AddInvulnerability,
        GlassCannon,
        RemoveRecipe,
        LootAction,
        Echo,
        RacialTrigger,
        HumanRacial,
        RemoveHealth,
        CooldownModifier,
        GlacialReckoning,
        BasedOnStacksDmgModifier,
        ReduceHealing,
        DurationModifier,
        ConvertStats,
        TemplarCore,
        ShellBonus,
        DestroyWeapon,
        LevelUp,
        AbilityUpgrade,
        LoyaltyDamageModifier,
        LoyaltyMaxStacksModifier,
        LimiarStatBuffAction,
        CurseDamageModifier,
        AlliesDamageModifierAction,
        TriggerLimitCurseModifierAction,
        StackToStatModifierAction,
        ElementalistHandler,
        ChemicalFlux,

        /// <summary>
        /// FraudSinPage is 60, continuing the count from ChemicalFlux at 59 despite the blank line.
        /// </summary>
        FraudSinPage,
        LustSinPage,
        DarkPurpose,

        TransplantAction,

        ReplicateHealShellOnAllies,

        ShadowsReinforcement,
        SummonAllyAction,
        RandomCurseHandler,
        /// <summary>
        /// CurseLevelModifier is 68; add new actions after it so that earlier members keep their
        /// integer values wherever those values are stored.
        /// </summary>
        CurseLevelModifier

    }
}
