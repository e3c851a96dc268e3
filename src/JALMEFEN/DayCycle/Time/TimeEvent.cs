/*
 * A serializable UnityEvent that takes a TimeData, so time callbacks can be set in the Inspector.
 */
using UnityEngine.Events;

namespace JALMEFEN.DayCycle.Time {
	[System.Serializable]
	public class TimeEvent : UnityEvent<TimeData>
	{
	}
}
