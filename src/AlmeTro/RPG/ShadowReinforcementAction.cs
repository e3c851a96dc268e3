/*
 * Gives the hero a magic power bonus equal to the current summon count times the talent's level
 * value, tagged with a fixed id. Each Act removes the old bonus before adding the recomputed one,
 * so repeated triggers replace the bonus instead of stacking it. Dispose removes the bonus.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using GartaRel;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class ShadowsReinforcementAction : global::TalvoNo.Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            int summonQuantity = ScarletSummonManager.Instance.CurrentSize(AllyType.Summon).Current;
            FloatStat magicPower = Hero.Instance.GetComponent<Stats>().GetFloatStat("MagicPower");
            
            magicPower.RemoveModifier("shadowsreinforcement");
            magicPower.AddModifier(new AttributeModifier(summonQuantity * OwnerTalent.LevelValue<float>(), "shadowsreinforcement", 0, AttributeType.Simple));
        }

        public override void Dispose()
        {
            base.Dispose();
            Hero.Instance.GetComponent<Stats>().GetFloatStat("MagicPower").RemoveModifier("shadowsreinforcement");
        }
    }
}
