/*
 * Passes damage actions either when they are critical or, in stack mode, on every value-th damage
 * action this filter instance sees; other actions always fail.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;

namespace AlmeTro.Talents
{
    public class CriticalDamageFilter : Filter
    {
        public bool stackFilter;
        public float value;
        /// <summary>
        /// Counts damage actions in stack mode; it lives on the filter instance and goes back to
        /// zero each time it reaches value.
        /// </summary>
        private float _dmgCache = 0;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (!(action is DamageAction))
            {
                return false;
            }

            if (stackFilter)
            {
                // Example: with value 3 the first two hits return false, and the third returns
                // true and resets the count.
                _dmgCache++;
                if (_dmgCache >= value)
                {
                    _dmgCache = 0;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (action as DamageAction).IsCriticalDamage;    
            }
        }
    }
}
