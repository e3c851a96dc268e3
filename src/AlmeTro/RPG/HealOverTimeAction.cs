/*
 * Heals the owner proxy over time on each trigger. The amount comes from a base value, the talent
 * level, a scale list, a percent of the hero's max health, or a number carried by a
 * PipelinelessRawDataAction. Start caches the owner's Health and the serialized healValue, so
 * every Act begins from that base. A normal run spreads healValue over overTime seconds in
 * one-second ticks. With vampiricMend, it instead heals the full healValue each second while
 * ScarletController reports bat mode, then starts a vampiricMendCD cooldown, and _isHealing and
 * onCD block new runs meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using TalvoNo;
using Sirenix.OdinInspector;
using Dravirel.Helpers;
using GartaRel;
using com.ootii.Messages;
using AlmeTro.ActionPipelineActions;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class HealOverTimeAction : Action
    {

        public bool canScale;
        public bool actionScale, talentScale;
        public List<float> scale;
        public float healValue;
        public float overTime;
        public bool useHeroHealth;
        private bool _isHealing;
        private float _baseHealValue;
        private float _overTimeCount;
        private Health _healTarget;
        //red vm
        public bool vampiricMend;
        public float vampiricMendCD;
        private bool onCD;
        public bool RedConversion;
        void Start()
        {
            _healTarget = OwnerProxy.GetComponent<Health>();
            _baseHealValue = healValue;
        }

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // Resetting from the cached base keeps the percent conversion below from compounding
            // across calls.
            healValue = _baseHealValue;
            if (canScale)
            {
                if (talentScale)
                {
                    healValue = OwnerTalent.LevelValue<float>();
                }
                if (actionScale)
                {
                    // When both scaling flags are set, actionScale runs last and wins.
                    healValue = scale[OwnerTalent.talentLevel];
                }
            }
            //Use Hero's Health
            if (useHeroHealth)
            {
                healValue /= 100;
                // Example: healValue 5 with a hero max of 300 becomes 0.05 * 300 = 15.
                healValue = Hero.Instance.Health.Attribute.Max * healValue;
            }
            if (RedConversion)
            {
                if (action is PipelinelessRawDataAction a)
                {
                    healValue = a.GetNumber();
                    // This replaces the amount with the action's number and overwrites the
                    // overTime field with the level value, which later runs also use.
                    overTime = OwnerTalent.LevelValue<float>();
                }
            }

            // Scaling runs before this check, so the fields change even when the call is then
            // rejected.
            if (_isHealing || onCD)
                return;
            _isHealing = true;

           
            if (vampiricMend)
            {
                // TimeInBatForm.maxValue caps the run length, and ticks stop early once bat mode
                // ends.
                StartCoroutine(HealOverTimeVm(_healTarget, ScarletController.Instance.TimeInBatForm.maxValue));
            }
            else
                StartCoroutine(HealOverTime(_healTarget, healValue, overTime));
        }
       
        private IEnumerator VampiricMendCd(float cd)
        {
            PXTimer timer = new PXTimer();
            timer.StartTimer(cd, true);
            while (timer.IsRunning)
            {
                onCD = true;
                yield return new WaitForSeconds(1);
            }
            onCD = false;
        }
        
        private IEnumerator HealOverTimeVm(Health target, float time)
        {
            PXTimer timer = new PXTimer();
            timer.StartTimer(time, true);
            while (timer.IsRunning)
            {
                _isHealing = true;
                // Unlike HealOverTime, each tick deals the whole healValue field as it stands at
                // tick time.
                Ambulance.Instance.DealHealing(healValue, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, false);
                yield return new WaitForSeconds(1);
                if (!ScarletController.Instance.IsInBatMode)
                {
                    break;
                }
            }
            _isHealing = false;
            // The cooldown begins only after the bat-mode run ends.
            StartCoroutine(VampiricMendCd(vampiricMendCD));
        }
        private IEnumerator HealOverTime(Health target, float heal, float time)
        {
            PXTimer timer = new PXTimer();
            timer.StartTimer(time, true);
            while (timer.IsRunning)
            {
                _isHealing = true;
                Ambulance.Instance.DealHealing(heal / time, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, false);
                yield return new WaitForSeconds(1);
            }
            _isHealing = false;
        }
    }
}
