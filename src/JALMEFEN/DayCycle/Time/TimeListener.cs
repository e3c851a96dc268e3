/*
 * Keeps a list of named time actions. ExecuteEvents invokes each action whose hour and minute
 * match the given time, ignoring seconds, and removes one-time actions after they fire.
 * AddTimeEvent wraps a delegate in a new TimeEvent and appends it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace JALMEFEN.DayCycle.Time {
	public class TimeListener : MonoBehaviour
	{
		[System.Serializable]
		public struct TimeAction
		{
			public string name;

			public TimeData timeToExecuteAction;

			public TimeEvent onHour;

			public bool oneTime;
		}

		public delegate void TimeEventDelegate(TimeData t);

		public List<TimeAction> timeEvents = new List<TimeAction>();

		public TimeData currentHour;

		public void ExecuteEvents(TimeData currentHour)
		{
			for (int i = 0; i < timeEvents.Count; i++)
			{
				// Entries with no event are skipped, as are entries whose time does not match.
				if (timeEvents[i].timeToExecuteAction.Hours != currentHour.Hours || timeEvents[i].timeToExecuteAction.Minutes != currentHour.Minutes || timeEvents[i].onHour == null)
				{
					continue;
				}
				timeEvents[i].onHour.Invoke(currentHour);
				if (timeEvents[i].oneTime)
				{
					// Stepping i back after RemoveAt stops the next entry, which has moved into
					// slot i, from being skipped.
					timeEvents.RemoveAt(i);
					i--;
				}
			}
			this.currentHour = currentHour;
		}

		public int AddTimeEvent(string name, TimeData timeToExecuteAction, TimeEventDelegate method, bool oneTime)
		{
			TimeAction item = default(TimeAction);
			item.name = name;
			item.timeToExecuteAction = timeToExecuteAction;
			UnityAction<TimeData> call = method.Invoke;
			item.onHour = new TimeEvent();
			item.oneTime = oneTime;
			item.onHour.AddListener(call);
			timeEvents.Add(item);
			// The returned index is the entry's current position. Removing earlier one-time
			// entries shifts it.
			return timeEvents.Count - 1;
		}
	}
}
