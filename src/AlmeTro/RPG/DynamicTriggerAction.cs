/*
 * Sends a message named eventName from the owner's object, carrying a DynamicTriggerEvent built
 * from the triggering action and the owner proxy; exceptions are logged rather than thrown.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using com.ootii.Messages;

namespace AlmeTro.RPG
{
    public class DynamicTriggerAction : TalvoNo.Action
    {
        public string eventName;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {

            try {
                MessageDispatcher.SendMessage(OwnerProxy.gameObject, eventName, new DynamicTriggerEvent(action, OwnerProxy));


            }catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
