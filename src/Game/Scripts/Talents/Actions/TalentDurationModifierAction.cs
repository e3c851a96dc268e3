/*
 * Lengthens a talent's time by newDuration on top of a base read from that talent, and puts the
 * base back in Dispose or when the component is destroyed. The target is either the Talent on
 * talentObj, read in Awake, or a talent looked up on OwnerProxy by talentID at every Execute. Act
 * and level increments both run Execute, so a scaled duration follows the talent's level.
 */
using System;
using com.ootii.Messages;
using TalvoNo;
using UnityEngine;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class TalentDurationModifierAction : Action
    {
        public bool canScale;
        public float newDuration;
        public bool getTalentFromProxy;
        public string talentID;
        public GameObject talentObj;

        Talent talentData;
        /// <summary>
        /// Time is set as base plus bonus rather than added to, so repeated Execute calls do not
        /// stack. Example: base 4 and newDuration 2 give 6 every time.
        /// </summary>
        float baseDuration;

        private void Awake()
        {
            if (!talentObj.TryGetComponent(out Talent result))
                return;

            talentData = result;
            baseDuration = talentData.time;
        }

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            Execute();
        }

        public void Execute()
        {
            
            if (getTalentFromProxy)
            {
                talentObj = OwnerProxy.talents.Find(t => t != null && t.id == talentID).gameObject;
                Talent found = talentObj.GetComponent<Talent>();
                // The base is re-read only when the target changes; re-reading it on the same
                // talent would take the already lengthened time as the new base.
                if (found != talentData)
                {
                    talentData = found;
                    baseDuration = talentData.time;
                }
            }

            // Stays null when talentObj has no Talent component and no proxy lookup replaced it.
            if (talentData == null)
                return;


            if (canScale) newDuration = OwnerTalent.LevelValue<float>();
            talentData.time = baseDuration + newDuration;
            

        }

        public override void Dispose()
        {
            base.Dispose();
            talentData.time = baseDuration;
        }

        public void OnDestroy()
        {
            // Destruction restores the talent's original time through Dispose.
            Dispose();
        }

        public override void OnLevelIncrement()
        {
            Execute();
        }
    }
}
