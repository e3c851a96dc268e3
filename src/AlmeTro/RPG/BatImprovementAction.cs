/*
 * Adds bat-form speed and bat-form time bonuses to the ScarletController singleton, each taken
 * from a five-entry table indexed by the owning talent's level.
 */
using UnityEngine;
using JALMEFEN.Stats;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using GartaRel;

namespace AlmeTro.RPG
{
    public class BatImprovementAction : TalvoNo.Action
    {
        public float[] SpeedScale = new float[5];
        public float[] TimeScale = new float[5];

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // The talent level is used directly as a zero-based index into SpeedScale and
            // TimeScale.
            ScarletController.Instance.BatSpeedBonus.AddModifier(new AttributeModifier(SpeedScale[OwnerTalent.talentLevel], "BatTalent", 0, AttributeType.Simple));

            ScarletController.Instance.TimeInBatForm.AddModifier(new AttributeModifier(TimeScale[OwnerTalent.talentLevel], "BatTalent", 0, AttributeType.Simple));
        }
    }
}
