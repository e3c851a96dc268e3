/*
 * Passes according to the global TimeCounter. checkDay takes priority over checkNight, and with
 * neither set the filter always fails.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.DayCycle.Time;
using TalvoNo;

namespace AlmeTro.Talents
{
    public class DaytimeFilter : Filter
    {
        public bool checkDay;
        public bool checkNight;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (checkDay)
            {
                return TimeCounter.Instance.IsDay;
            }
            else if (checkNight)
            {
                return TimeCounter.Instance.IsNight;
            }

            return false;
        }
    }
}
