/*
 * Builds talent behaviour out of enum values by adding the matching MonoBehaviour to a given
 * GameObject. GetAction turns an ActionTypes value into a new action component, and GetFilter
 * turns a FilterTypes value into a new filter component. Both return the added component, so the
 * caller can configure it right away, and it stays attached to that GameObject. Neither method
 * keeps any state or depends on the other, so they can be called in any order and as often as
 * needed. Any enum value that has no arm in a switch gives null and adds nothing.
 */
using Game.Scripts.Talents.Actions;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;

namespace TalvoNo
{
    /// <summary>
    /// Stateless factory: all of its work is done by the two switch expressions, so one instance
    /// can serve any number of GameObjects.
    /// </summary>
    public class ActionTypeBuilder
    {
        
        public System.Collections.Generic.Dictionary<ActionTypes, System.Func<GameObject, Action>> actions;

        /// <summary>
        /// Adds one new action component to obj and returns it. Each call adds another component,
        /// so calling it twice with the same type leaves two instances on the object. A null obj
        /// throws on AddComponent before anything is added.
        /// </summary>
        public Action GetAction(ActionTypes tp, GameObject obj)
        {
            // Some enum values share a component type. StatModifier and StackToStatModifierAction
            // both add StackToStatModifierAction, IntangibleTimer and AddInvulnerability both add
            // IntangibleTime, and SummonAction and SummonAllyAction both add ScarletSummonAction.
            // A new ActionTypes member needs its own arm here. Without one it falls to the discard
            // arm, and the caller gets null instead of a component.
            return tp switch
            {
                ActionTypes.BasedOnHealthDamageModifier => obj.AddComponent<BOHDamageModAction>(),
                ActionTypes.BasedOnHealthStatModifier => obj.AddComponent<BOHStatModAction>(),
                ActionTypes.BatMode => obj.AddComponent<BatModeAction>(),
                ActionTypes.SummonAction => obj.AddComponent<ScarletSummonAction>(),
                ActionTypes.BatImprovement => obj.AddComponent<BatImprovementAction>(),
                ActionTypes.Cancel => obj.AddComponent<CancelAction>(),
                ActionTypes.CurrencyModifier => obj.AddComponent<CurrencyModifierAction>(),
                ActionTypes.DamageExtra => obj.AddComponent<DamageExtraAction>(),
                ActionTypes.DamageModifier => obj.AddComponent<DamageModifierAction>(),
                ActionTypes.DamageOverTime => obj.AddComponent<DamageOverTimeAction>(),
                ActionTypes.Gift => obj.AddComponent<GiftEffectAction>(),
                ActionTypes.HealthModifier => obj.AddComponent<HealthModifierAction>(),
                ActionTypes.Log => obj.AddComponent<LogAction>(),
                ActionTypes.LuckModifier => obj.AddComponent<LuckModifierAction>(),
                ActionTypes.SpecialModifier => obj.AddComponent<SpecialModifierAction>(),
                ActionTypes.StatModifier => obj.AddComponent<StackToStatModifierAction>(),
                ActionTypes.BasedOnProximityHealthModifier => obj.AddComponent<ProximityCheckAction>(),
                ActionTypes.Refresh => obj.AddComponent<RefreshEffectAction>(),
                ActionTypes.NonRegularSkill => obj.AddComponent<SkillNonRegular>(),
                ActionTypes.Instantiate => obj.AddComponent<InstantiateAction>(),
                ActionTypes.RemoveTalent => obj.AddComponent<RemoveTalentAction>(),
                ActionTypes.Retaliate => obj.AddComponent<RetaliationAction>(),
                ActionTypes.RetaliateShell => obj.AddComponent<ShellWithDamageAction>(),
                ActionTypes.ShellGain => obj.AddComponent<GainShellAction>(),
                ActionTypes.HealOnDamage => obj.AddComponent<HealOnDamageAction>(),
                ActionTypes.ControlFX => obj.AddComponent<ControlFxAction>(),
                ActionTypes.Drain => obj.AddComponent<DrainAction>(),
                ActionTypes.ExpModifier => obj.AddComponent<ExpModifierAction>(),
                ActionTypes.IntangibleTimer => obj.AddComponent<IntangibleTime>(),
                ActionTypes.HealthOnKillCount => obj.AddComponent<KillCountHealthAction>(),
                ActionTypes.HealOverTime => obj.AddComponent<HealOverTimeAction>(),
                ActionTypes.SkillAction => obj.AddComponent<SkillAction>(),
                ActionTypes.AddInvulnerability => obj.AddComponent<IntangibleTime>(),
                ActionTypes.GlassCannon => obj.AddComponent<GlassCannon>(),
                ActionTypes.RemoveRecipe => obj.AddComponent<RemoveRecipeAction>(),
                ActionTypes.LootAction => obj.AddComponent<LootGoldAction>(),
                ActionTypes.Echo => obj.AddComponent<EchoAction>(),
                ActionTypes.RacialTrigger => obj.AddComponent<RacialTraitAction>(),
                ActionTypes.HumanRacial => obj.AddComponent<HumanRacialAction>(),
                ActionTypes.RemoveHealth => obj.AddComponent<RemoveHealth>(),
                ActionTypes.CooldownModifier => obj.AddComponent<CooldownModifierAction>(),
                ActionTypes.GlacialReckoning => obj.AddComponent<GlacialReckoning>(),
                ActionTypes.BasedOnStacksDmgModifier => obj.AddComponent<BasedOnStacksDamageModifier>(),
                ActionTypes.ReduceHealing => obj.AddComponent<ReduceHealingAction>(),
                ActionTypes.DurationModifier => obj.AddComponent<TalentDurationModifierAction>(),
                ActionTypes.ConvertStats => obj.AddComponent<ConvertStatsAction>(),
                ActionTypes.TemplarCore => obj.AddComponent<TemplarCoreAction>(),
                ActionTypes.ShellBonus => obj.AddComponent<ShellBonusAction>(),
                ActionTypes.DestroyWeapon => obj.AddComponent<DestroyWeaponsAction>(),
                ActionTypes.LevelUp => obj.AddComponent<LevelUpAction>(),
                ActionTypes.AbilityUpgrade => obj.AddComponent<AbilityUpgradeAction>(),
                ActionTypes.LoyaltyDamageModifier => obj.AddComponent<LoyaltyDamageModifier>(),
                ActionTypes.LoyaltyMaxStacksModifier => obj.AddComponent<LoyaltyMaxStacksModifierAction>(),
                ActionTypes.LimiarStatBuffAction => obj.AddComponent<LimiarStatBuffAction>(),
                ActionTypes.CurseDamageModifier => obj.AddComponent<CurseDamageModifier>(),
                ActionTypes.AlliesDamageModifierAction => obj.AddComponent<AlliesDamageModifierAction>(),
                ActionTypes.TriggerLimitCurseModifierAction => obj.AddComponent<TriggerLimitCurseModifierAction>(),
                ActionTypes.StackToStatModifierAction => obj.AddComponent<StackToStatModifierAction>(),
                ActionTypes.ElementalistHandler => obj.AddComponent<ElementalistHandler>(),
                ActionTypes.ChemicalFlux => obj.AddComponent<ChemicalFlux>(),
                ActionTypes.FraudSinPage => obj.AddComponent<FraudSinPage>(),
                ActionTypes.LustSinPage => obj.AddComponent<LustSinPage>(),
                ActionTypes.DarkPurpose => obj.AddComponent<DarkPurposeAction>(),
                ActionTypes.TransplantAction => obj.AddComponent<TransplantAction>(),
                ActionTypes.ReplicateHealShellOnAllies => obj.AddComponent<ReplicateHealShellOnAllies>(),
                ActionTypes.ShadowsReinforcement => obj.AddComponent<ShadowsReinforcementAction>(),
                ActionTypes.SummonAllyAction => obj.AddComponent<ScarletSummonAction>(),
                ActionTypes.RandomCurseHandler => obj.AddComponent<RandomCurseHandler>(),
                ActionTypes.CurseLevelModifier => obj.AddComponent<CurseLevelModifierAction>(),
                _ => null
            };
        }

        /// <summary>
        /// Works the same way as GetAction but for filters. It adds one new filter component to obj
        /// per call and returns it, or returns null for unmapped values. A caller that wires
        /// filters into a talent must handle that null.
        /// </summary>
        public Filter GetFilter(FilterTypes tp, GameObject obj)
        {
            // Some arms map to a class whose name differs from the enum value.
            // SolarReverberationFilter adds AlchemicalMirrorFilter, DaytimeCheckFilter adds
            // DaytimeFilter, ShellCheck adds ShellCheckFilter, DamageStack adds
            // DamageStackerFilter, and LoyaltyWeaponCheckFilter adds LoyaltyCheckFilter. Most
            // types are qualified with AlmeTro.Talents, but KillTimerFilter comes from AlmeTro.RPG
            // and HealStackerFilter is resolved through the usings.
            return tp switch
                {
                    FilterTypes.ChanceFilter => obj.AddComponent<AlmeTro.Talents.ChanceFilter>(),
                    FilterTypes.CombatCheckFilter => obj.AddComponent<AlmeTro.Talents.CombatCheckFilter>(),
                    FilterTypes.EnemyFilter => obj.AddComponent<AlmeTro.Talents.EnemyFilter>(),
                    FilterTypes.HealthCheckFilter => obj.AddComponent<AlmeTro.Talents.HealthCheckFilter>(),
                    FilterTypes.MovementCheckFilter => obj.AddComponent<AlmeTro.Talents.MovementCheckFilter>(),
                    FilterTypes.PerfectClearFilter => obj.AddComponent<AlmeTro.Talents.PerfectClearFilter>(),
                    FilterTypes.TalentCheckFilter => obj.AddComponent<AlmeTro.Talents.TalentCheckFilter>(),
                    FilterTypes.HitboxFilter => obj.AddComponent<AlmeTro.Talents.HitboxFilter>(),
                    FilterTypes.GiftFilter => obj.AddComponent<AlmeTro.Talents.GiftFilter>(),
                    FilterTypes.ShellCheck => obj.AddComponent<AlmeTro.Talents.ShellCheckFilter>(),
                    FilterTypes.KillCountFilter => obj.AddComponent<AlmeTro.Talents.KillCountFilter>(),
                    FilterTypes.KillTimerFilter => obj.AddComponent<AlmeTro.RPG.KillTimerFilter>(),
                    FilterTypes.DaytimeCheckFilter => obj.AddComponent<AlmeTro.Talents.DaytimeFilter>(),
                    FilterTypes.HitHeroCheck => obj.AddComponent<AlmeTro.Talents.HitHeroCheck>(),
                    FilterTypes.DamageFilter => obj.AddComponent<AlmeTro.Talents.DamageFilter>(),
                    FilterTypes.CriticalDamageFilter => obj.AddComponent<AlmeTro.Talents.CriticalDamageFilter>(),
                    FilterTypes.DamageStack => obj.AddComponent<AlmeTro.Talents.DamageStackerFilter>(),
                    FilterTypes.LoyaltyChanceFilter => obj.AddComponent<AlmeTro.Talents.LoyaltyChanceFilter>(),
                    FilterTypes.LoyaltyWeaponCheckFilter => obj.AddComponent<AlmeTro.Talents.LoyaltyCheckFilter>(),
                    FilterTypes.StatFilter => obj.AddComponent<AlmeTro.Talents.StatFilter>(),
                    FilterTypes.SolarReverberationFilter => obj
                        .AddComponent<AlmeTro.Talents.AlchemicalMirrorFilter>(),
                    FilterTypes.HealStackerFilter => obj.AddComponent<HealStackerFilter>(),
                    _ => null
                };
        }
    }
}
