/*
 * Adds the current damage of each damage action to a running total on this filter instance and
 * passes once the total reaches value, then starts over from zero.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class DamageStackerFilter : Filter
    {
        public bool canScale;
        [SerializeField]
        public float value;
        private float _dmgCache = 0;
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (canScale)
            {
                // When scaling, the threshold is rewritten from the owning talent's level value
                // before every check.
                value = ownerTalent.LevelValue<float>();
            }
            
            var dmgAct = action as DamageAction;
            if (dmgAct == null)
            {
                return false;
            }

            _dmgCache += dmgAct.damage.Current;
            // Example: value 100 and hits of 40, 40 and 30 return false, false and true; the 10
            // points past the threshold are dropped.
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
    }
}
