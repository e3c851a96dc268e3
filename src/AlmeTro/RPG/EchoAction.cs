/*
 * Sends a message named eventName with the owner's object as both sender and data, logging any
 * exception instead of passing it on.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using com.ootii.Messages;

namespace AlmeTro.RPG
{
    public class EchoAction : TalvoNo.Action
    {
        public string eventName;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            try
            {
                MessageDispatcher.SendMessage(OwnerProxy.gameObject, eventName, OwnerProxy.gameObject);

            } catch(System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
