/*
 * Passes a talent's action only when solarReverberation is set and the AlchemicalMirror mastery
 * instance holds at least three charges, whatever the action is.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace AlmeTro.Talents
{
    public class AlchemicalMirrorFilter : Filter
    {
        public bool solarReverberation = false;

        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            return solarReverberation && GartaRel.Masteries.AlchemicalMirror.Instance.charges >= 3;
        }
    }
}
