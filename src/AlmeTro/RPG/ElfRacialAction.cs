/*
 * Gives the hero a day or night stat bonus, refreshed on a repeating timer. Act stores the
 * talent's level value and restarts a coroutine that polls a timer each frame. Whenever the timer
 * stops, it restarts and the hero's "tw" modifiers are swapped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALMEFEN.Stats;
using JALMEFEN.DayCycle.Time;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using GartaRel;
using Dravirel.Helpers;

namespace AlmeTro.RPG
{
    public class ElfRacialAction : TalvoNo.Action
    {
        public int minutes = 3;

        float scale;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            scale = OwnerTalent.LevelValue<float>();

            // Stopping by name first keeps repeated Act calls from running two loops at once.
            StopCoroutine("Routine");
            StartCoroutine("Routine");
        }

        IEnumerator Routine()
        {
            PXTimer _timer = new PXTimer();
            _timer.StartTimer(minutes * 60, true);
            while (true)
            {
                // Nothing is applied until the first interval ends; with minutes 3 the timer is
                // given 180.
                if (!_timer.IsRunning)
                {
                    try
                    {
                        _timer.StartTimer(minutes * 60, true);

                        if (Hero.Instance != null && Hero.Instance.Stats != null && TimeCounter.Instance != null)
                        {
                            // Both tags are cleared so only the current phase's bonus remains.
                            Hero.Instance.Stats.GetFloatStat("PhysicalPower").RemoveModifier("tw");
                            Hero.Instance.Stats.GetFloatStat("MoveSpeed").RemoveModifier("tw");

                            // With scale 5, day adds 10 physical power; night adds 5 to move speed
                            // as a flat percentage.
                            if (TimeCounter.Instance.IsDay)
                                Hero.Instance.Stats.GetFloatStat("PhysicalPower").AddModifier(new AttributeModifier(scale * 2, "tw", 0, AttributeType.Simple));
                            else
                                Hero.Instance.Stats.GetFloatStat("MoveSpeed").AddModifier(new AttributeModifier(scale, "tw", 0, AttributeType.FlatPercentage));
                        }

                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                    }

                    yield return null;
                }

                yield return null;
            }
        }
    }
}
