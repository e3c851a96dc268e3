/*
 * Gives the owner's unit flat PhysicalPower and MagicPower bonuses equal to the talent's integer
 * level value times the current SummonManager size.
 */
using UnityEngine;
using JALMEFEN.Stats;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using com.ootii.Messages;
using GartaRel;

namespace AlmeTro.RPG
{
    public class DarkLinkAction : TalvoNo.Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            Execute();
        }

        public void Execute()
        {
            FloatStat phys = OwnerProxy.gameObject.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("PhysicalPower");
            FloatStat mag = OwnerProxy.gameObject.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("MagicPower");

            int scale = OwnerTalent.LevelValue<int>() * SummonManager.Instance.currentSize;

            // The old _tempId modifiers are removed first so each call replaces the bonus. For
            // example, level value 3 with size 4 gives +12 to each stat.
            phys.RemoveModifier(_tempId);
            mag.RemoveModifier(_tempId);

            phys.AddModifier(new AttributeModifier(scale, _tempId, 0, AttributeType.Simple));
            mag.AddModifier(new AttributeModifier(scale, _tempId, 0, AttributeType.Simple));
        }
    }
}
