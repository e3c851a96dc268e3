/*
 * Raises the summon cap by one for each slice of maximum health the hero has lost, each slice
 * being the level value percent of maximum health.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using GartaRel;

namespace AlmeTro.RPG
{
    public class FamilyTiesAction : TalvoNo.Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            PoolStat hero = Hero.Instance.Health.Attribute;
            // Example: Max 100 with value 20 gives 20-point slices, so Current 55 yields 2 current
            // and 5 max slices, which makes 3 stacks.
            float hpFraction = hero.Max * (OwnerTalent.LevelValue<float>() / 100);
            int curHpAmount = Mathf.FloorToInt(hero.Current / hpFraction);
            int maxHpAmount = Mathf.FloorToInt(hero.Max / hpFraction);
            int stacks = maxHpAmount - curHpAmount;

            // Removed first so the modifier is replaced rather than added again.
            ScarletSummonManager.Instance.MaxSize(AllyType.Summon).RemoveModifier("family-ties");
            ScarletSummonManager.Instance.MaxSize(AllyType.Summon).AddModifier(new AttributeModifier(stacks, "family-ties", 0, AttributeType.Simple));

        }
    }
}
