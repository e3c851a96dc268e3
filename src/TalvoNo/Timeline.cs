/*
 * Filter that passes an action once at least numberOfEvents calls, this one included, have
 * occurred within the last timeSpan units of game time.
 */
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;


namespace TalvoNo
{
    public class Timeline : Filter
    {
        public enum TimeUnit
        {
            /// <summary>
            /// Each unit's value is its length in seconds, which Validate multiplies by timeSpan.
            /// </summary>
            Seconds = 1,
            Minutes = 60,
            Hours = 3600
        }

        public int numberOfEvents = 0;
        public int timeSpan = 0;
        public TimeUnit timeUnit;
        List<float> timeline = new List<float>();

        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter,
            IActionPipelineHandler handler, LifeCycleHook hook)
        {
            var now = Time.time;
            // With timeSpan 2 in Minutes the window is 120 seconds; at time 300, timestamps from
            // 180 on count.
            var ts = now - (timeSpan * (int)timeUnit);
            // Each call records itself before counting, so with numberOfEvents at 1 or less every
            // call passes.
            timeline.Add(now);
            var numberOfEventsThatHappenedInTimeSpan = timeline.Count((t) => t >= ts);
            return numberOfEventsThatHappenedInTimeSpan >= numberOfEvents;
        }
    }
}
