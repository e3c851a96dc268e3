/*
 * A talent action that temporarily raises the hero's CriticalDamage stat. Each accepted Act call
 * adds a modifier equal to the talent's scaling value at its current level and removes it after
 * stackTime (10 seconds). Calls arriving within 0.1 seconds of the last accepted one are dropped
 * by _buffCooldown. Each accepted call runs its own coroutine, so overlapping buffs stack.
 */
using System.Collections;
using System.Collections.Generic;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class StaticFuryAction : Action
    {
        private PXTimer _buffCooldown = new PXTimer();
        private float timeToReceiveAnotherBuff = 0.1f;
        private float stackTime = 10;
        private int timesCalled;

        void Start()
        {
            // The timer is started here, so calls in the first 0.1 seconds after Start are also
            // ignored.
            _buffCooldown.StartTimer(timeToReceiveAnotherBuff);
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler,
            LifeCycleHook hook)
        {
            if (_buffCooldown.IsRunning)
            {
                return;
            }
            _buffCooldown.StartTimer(timeToReceiveAnotherBuff);
            
            StartCoroutine(StackHandler());
        }

        private IEnumerator StackHandler()
        {
            FloatStat damage = Hero.Instance.Stats.GetFloatStat("CriticalDamage");
            // Time.time makes each stack's name unique, and the 0.1-second cooldown keeps two
            // stacks from sharing a timestamp, so each removal takes off only its own modifier.
            string attributeName = "sfbuff" + Time.time;
            // talentLevel must be a valid index into the talent's scaling array.
            int attributeValue = OwnerTalent.scaling[OwnerTalent.talentLevel];
            
            damage.AddModifier(new AttributeModifier(attributeValue, attributeName));
            
            timesCalled++;
            yield return new WaitForSeconds(stackTime);
            
            // Runs stackTime seconds later, unless the coroutine is stopped first, for example by
            // the object being disabled.
            damage.RemoveModifier(attributeName);
        }
    }
}
