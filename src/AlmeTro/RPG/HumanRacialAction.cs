/*
 * Heals the hero by a share of its current health each second for duration seconds, at most once
 * per cooldown minutes. Start begins a 5-second timer, so Act does nothing until it runs out; each
 * trigger after that restarts the timer at cooldown * 60 seconds. If the hero has the "secondwind"
 * talent, the first such Act raises the heal by that talent's level value as a percent. It also
 * switches to secondWindCd, and buffed keeps this from repeating.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using Sirenix.OdinInspector;
using GartaRel;
using UnityEngine;

using Dravirel.Helpers;

namespace AlmeTro.RPG
{
    public class HumanRacialAction : Action
    {
        public int cooldown = 2;
        public int duration = 20;
        private PXTimer _timer = new();
        private float _value, _baseValue;
        private float _secondWindBonus;
        public int secondWindCd = 3;
        public bool buffed;
        void Start()
        {
            _baseValue = _value;
            _timer.StartTimer(5f, true);
        }

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if(Hero.Instance.TalentProxy.HasTalent("secondwind") && !buffed)
            {
                Talent secondWind = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t != null && t.id == "secondwind");
                if (secondWind == null) return;
                _secondWindBonus = secondWind.LevelValue<float>() / 100;
                cooldown = secondWindCd;
                buffed = true;
            }
            if (!_timer.IsRunning)
            {
                _timer.StartTimer(cooldown * 60, true);
                // Example: level value 4 with a secondwind level value of 50 gives 4 * 1.5 = 6.
                _value = OwnerTalent.LevelValue<float>() * (1 + _secondWindBonus);
                // Stopping by name first keeps a single Routine running; string-based
                // StopCoroutine only stops routines started by name.
                StopCoroutine("Routine");
                StartCoroutine("Routine");
                com.ootii.Messages.MessageDispatcher.SendMessage("lasthope", 0f);
            }
        }

        private IEnumerator Routine()
        {

            if (Hero.Instance != null && Hero.Instance.Stats != null)
            {
                // The per-second amount is fixed from current health at the start; for example,
                // 200 health and _value 6 give 12 each second for duration ticks.
                float healAmount = Hero.Instance.Health.Attribute.Current * (_value / 100);
                for (int i = 0; i < duration; i++)
                {
                    try
                    {
                        Hero.Instance.Health.Add(healAmount, true, false, true);
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError(e);
                    }
                    yield return new WaitForSeconds(1);
                }
            }
        }
    }
}
