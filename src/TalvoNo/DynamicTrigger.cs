/*
 * Connects a talent to a named message sent through MessageDispatcher. When that message carries a
 * DynamicTriggerEvent, the talent runs with the event's action. ListenToEvents must be called
 * before any message arrives, because it stores the talent that the handler uses. Clear detaches
 * the handler again.
 */
using System;
using com.ootii.Messages;
using JALMEFEN.ActionPipelineSystem;

namespace TalvoNo
{
    [Serializable]
    public class DynamicTrigger
    {
        public string trigger;
        public bool bypassActionProxy = true;
        private Talent _talent;

        
        public void ListenToEvents(Talent talent)
        {
            _talent = talent;
            // Removing before adding means repeated calls register only one handler, so one
            // message never runs the talent twice.
            MessageDispatcher.RemoveListener(trigger, OnDynamicTrigger);
            MessageDispatcher.AddListener(trigger, OnDynamicTrigger);
        }

        public void OnDynamicTrigger(IMessage message)
        {
            if (message.Data is not DynamicTriggerEvent e) return;
            // The event's origin proxy is used only when bypassActionProxy is true and the event
            // has an originProxy; otherwise the talent's own proxy is used.
            _talent.ProcessTalentExternal(e.action, bypassActionProxy && e.originProxy != null ? e.originProxy : _talent.proxy, true, null, _talent.hook);
        }

        public void Clear()
        {
            MessageDispatcher.RemoveListener(trigger, OnDynamicTrigger);
        }
    }
}
