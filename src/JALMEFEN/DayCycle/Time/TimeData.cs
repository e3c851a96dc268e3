/*
 * A serializable hours, minutes and seconds triple. ToString gives zero-padded "HH:MM". GetFloat
 * packs the time as hours + minutes/100 + seconds/1000, so 6:30:15 becomes 6.315, not a fraction
 * of an hour.
 */
using System;

namespace JALMEFEN.DayCycle.Time {
	[Serializable]
	public class TimeData
	{
		public int Hours;

		public int Minutes;

		public int Seconds;

		public override string ToString()
		{
			return Hours.ToString().PadLeft(2, '0') + ":" + Minutes.ToString().PadLeft(2, '0');
		}

		public float GetFloat()
		{
			return (float)Hours + (float)Minutes / 100f + (float)Seconds / 1000f;
		}

		public string ToStringFloatFormat()
		{
			return Hours.ToString().PadLeft(2, '0') + "," + Minutes.ToString().PadLeft(2, '0');
		}
	}
}
