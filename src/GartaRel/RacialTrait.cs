/*
 * Pipeline action that, after the base Act, broadcasts the message named by echo through
 * MessageDispatcher and logs any exception instead of letting it leave Act.
 */
using System;
using com.ootii.Messages;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro;
using AlmeTro.ActionPipelineActions;
using UnityEngine;

namespace GartaRel
{
    public class RacialTraitAction : TalvoNo.Action
    {
        public string echo;
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            try
            {
                MessageDispatcher.SendMessage(echo);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
