/*
 * Turns on bat mode in the ScarletController singleton and adds the same level-indexed speed and
 * time modifiers as the bat improvement. It then announces the change with a "coldblood" message.
 */
using UnityEngine;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using JALMEFEN.Stats;
using Lean.Pool;
using MoreMountains.Feedbacks;
using com.ootii.Messages;

namespace AlmeTro.RPG
{
    public class BatModeAction : TalvoNo.Action
    {
        public float[] SpeedScale = new float[5];
        public float[] TimeScale = new float[5];

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            ScarletController.Instance.HasBatMode = true;

            ScarletController.Instance.BatSpeedBonus.AddModifier(new AttributeModifier(SpeedScale[OwnerTalent.talentLevel], "BatTalent", 0, AttributeType.Simple));

            ScarletController.Instance.TimeInBatForm.AddModifier(new AttributeModifier(TimeScale[OwnerTalent.talentLevel], "BatTalent", 0, AttributeType.Simple));

            // Sent only after the modifiers are added, with this object as both sender and data
            // and zero delay.
            MessageDispatcher.SendMessage(gameObject, "coldblood", gameObject, 0f);
        }
    }
}
