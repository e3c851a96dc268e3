/*
 * A serializable UnityEvent carrying one int, so handlers can be assigned in the Inspector.
 */
using System;
using UnityEngine.Events;

namespace JALMEFEN.DayCycle.DayCycle
{
	[Serializable]
	public class DayEvent : UnityEvent<int>
	{
    
	}
}
