/*
 * Compares the normalized health of the proxy's own Health component with value, using the chosen
 * operation.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class HealthCheckFilter : Filter
    {
        /// <summary>
        /// value is compared directly with Health.Normalized without conversion, so it has to use
        /// the same scale that Normalized returns.
        /// </summary>
        [Range(0, 100)]
        public float value;
        public Signal operation;
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // The lookup runs on every call, so the proxy's object needs a Health component.
            var health = proxy.gameObject.GetComponent<AlmeTro.RPG.Health>();
            
            return CheckHealth(health);
        }

        private bool CheckHealth(AlmeTro.RPG.Health health)
        {
            switch (operation)
            {
                case Signal.GreaterThan:
                    return health.Normalized > value;
                
                case Signal.LessThan:
                    return health.Normalized < value;
                
                case Signal.GreaterOrEqualTo:
                    return health.Normalized >= value;
                
                case Signal.LessOrEqualTo:
                    return health.Normalized <= value;
            }

            // An operation with no matching case lets the filter pass.
            return true;
        }
    }
}
