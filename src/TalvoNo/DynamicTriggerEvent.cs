/*
 * Payload placed in a message's Data, pairing an action with the proxy it came from, for
 * DynamicTrigger to read.
 */
using JALMEFEN.ActionPipelineSystem;

namespace TalvoNo
{
    public class DynamicTriggerEvent
    {
        public IAction action;
        public TalentProxy originProxy;

        public DynamicTriggerEvent(IAction action, TalentProxy originProxy)
        {
            this.action = action;
            this.originProxy = originProxy;
        }
    }
}
