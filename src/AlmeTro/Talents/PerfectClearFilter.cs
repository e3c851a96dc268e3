/*
 * Passes only while the ChamberProgressSystem instance reports that no damage was taken,
 * regardless of the action.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.Chamber;

namespace AlmeTro.Talents
{
    public class PerfectClearFilter : Filter
    {
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            return !ChamberProgressSystem.Instance.tookDamage;
        }
    }
}
