/*
 * Passes when a stat on the proxy, read as an integer, is at least value; when scaling, value
 * comes from the talent level.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class StatFilter : Filter
    {
        public bool canScale;
        public bool triggerOnlyOnce;
        /// <summary>
        /// Once set by a pass in triggerOnlyOnce mode, it makes every later call on this instance
        /// return false.
        /// </summary>
        private bool _triggered;
        public int value;
        public AlmeTro.RPG.TOSRpg.ExistingStats targetStat;
        private FloatStat _stat;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (_triggered)
            {
                return false;
            }
            
            _stat = proxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
            
            if (canScale)
            {
                value = ownerTalent.LevelValue<int>();
            }

            // The call that sets the flag still returns true; only the calls after it are blocked.
            if (triggerOnlyOnce && _stat.CurrentInt >= value)
            {
                _triggered = true;
            }
            
            return _stat.CurrentInt >= value;
        }
    }
}
