/*
 * Runs a game clock. Each frame it advances timeInFloat, an hour of the day from 0 to 24, at a
 * rate set by minutesInADay, and splits it into currentHour. A change of minute, hour, period or
 * day fires the matching event. A period change also sends a message and sets the event manager to
 * night or default. It also tracks real play time since the ticker started in playLength, and on
 * each game-minute change it sends unlock messages based on that play time.
 */
using System;
using com.ootii.Messages;
using UnityEngine;

namespace JALMEFEN.DayCycle.Time {
	public class TimeCounter : MonoBehaviour
	{
		public static TimeCounter Instance;

		[SerializeField]
		private TimeData startHour;

		public float timeInFloat;

		public TimeData currentHour;

		public bool running = false;

		public float minutesInADay = 24f;

		[SerializeField]
		private float morningStartHour = 6f;

		[SerializeField]
		private float nightStartHour = 18f;

		public int day = 1;

		private const float BaseConversion = 1.6666666f;

		private int _minuteBuffer;

		private int _hourBuffer;

		private bool _periodBuffer = false;

		public TimeData playLength;

		private float _startTime;

		public float MorningStartHour
		{
			get
			{
				return morningStartHour;
			}
		}

		public float NightStartHour
		{
			get
			{
				return nightStartHour;
			}
		}

		public float DayPercentage
		{
			get
			{
				// With the default hours of 6 and 18, this gives (18 - 6) / 24 = 0.5.
				return (nightStartHour - morningStartHour) / 24f;
			}
		}

		public float NightPercentage
		{
			get
			{
				return 1f - DayPercentage;
			}
		}

		public bool IsDay
		{
			get
			{
				return timeInFloat >= morningStartHour && timeInFloat < nightStartHour;
			}
		}

		public bool IsNight
		{
			get
			{
				return !IsDay;
			}
		}

		public float TotalTime
		{
			get
			{
				return UnityEngine.Time.time - _startTime;
			}
		}

		public float EndlessCorruption
		{
			get
			{
				// The position within a repeating 180-second cycle, from 0 to 1. At 270 seconds of
				// play it is 90 / 180 = 0.5.
				return TotalTime % 180f / 180f;
			}
		}

		public event Action<TimeData> OnMinuteChanged;

		public event Action<TimeData> OnHourChanged;

		public event Action<bool> OnPeriodChanged;

		public event Action<TimeData> OnDayChanged;

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			if (GartaRel.ScarletScale.Instance.Endless)
			{
				// In Endless mode a full game day lasts 6 real minutes instead of the default 24.
				minutesInADay = 6f;
			}
			SetStartHour();
			StartTicker();
			OnMinuteChanged += CheckTimedUnlockables;
		}

		private void StartTicker()
		{
			running = true;
			_startTime = UnityEngine.Time.time;
			CheckPeriod();
		}

		public void StopTicker()
		{
			running = false;
		}

		private void CheckTimedUnlockables(TimeData data)
		{
			// The switch takes the first case that matches, so only the highest threshold reached
			// sends. At 13 minutes only "unlock-12m" is sent, and it is sent again on each game
			// minute.
			switch (playLength.Minutes)
			{
			case >= 24:
				MessageDispatcher.SendMessage("unlock-24m", 0f);
				MessageDispatcher.SendMessage("unlock-24m-diablo", 0f);
				break;
			case >= 15:
				MessageDispatcher.SendMessage("unlock-15m", 0f);
				break;
			case >= 12:
				MessageDispatcher.SendMessage("unlock-12m", 0f);
				break;
			case >= 5:
				MessageDispatcher.SendMessage("unlock-5m", 0f);
				break;
			case >= 2:
				MessageDispatcher.SendMessage("unlock-2m", 0f);
				break;
			}
		}

		private void SetStartHour()
		{
			timeInFloat = startHour.Hours;
			timeInFloat += (float)startHour.Minutes / 60f;
			timeInFloat += (float)startHour.Seconds / 3600f;
		}

		private void Update()
		{
			float totalTime = TotalTime;
			// Minutes and Seconds are the remainders within the hour and within the minute, so
			// Minutes goes back to 0 after each full hour of play.
			playLength.Hours = (int)(totalTime / 3600f);
			playLength.Minutes = (int)((totalTime % 3600f) / 60f);
			playLength.Seconds = (int)(totalTime % 60f);
			// StopTicker stops only the game clock. playLength above keeps counting.
			if (running)
			{
				ConvertToRealTime();
			}
		}

		private void ConvertToRealTime()
		{
			// The constants give 0.4 / minutesInADay game hours per real second. With 24, one game
			// hour passes each real minute, and a day takes 24 real minutes.
			timeInFloat += UnityEngine.Time.deltaTime * 1.6666666f * 1.6666666f * (1440f / minutesInADay) / 10000f;
			// At most one wrap happens per frame. OnDayChanged receives the previous frame's
			// currentHour, because currentHour is recomputed after this.
			if (timeInFloat >= 24f)
			{
				timeInFloat -= 24f;
				this.OnDayChanged?.Invoke(currentHour);
				day++;
			}
			currentHour.Hours = Mathf.FloorToInt(timeInFloat);
			// The fraction of the hour times 60. At 6.51, hours are 6 and minutes floor(30.6) =
			// 30; the remaining 0.01 hours gives 36 seconds on the next line.
			currentHour.Minutes = Mathf.FloorToInt(((timeInFloat - (float)currentHour.Hours) / 1.6666666f) * 100f);
			currentHour.Seconds = Mathf.FloorToInt(((timeInFloat - (float)currentHour.Hours - (float)currentHour.Minutes * 1.6666666f / 100f) / 2.7777777f) * 10000f);
			// The buffers start at 0, so the first frame fires these events unless the start time
			// is exactly midnight.
			if (currentHour.Minutes != _minuteBuffer)
			{
				this.OnMinuteChanged?.Invoke(currentHour);
			}
			if (currentHour.Hours != _hourBuffer)
			{
				this.OnHourChanged?.Invoke(currentHour);
				// The period is checked only when the hour changes, so a fractional boundary such
				// as 6.5 takes effect at the next whole hour.
				CheckPeriod();
			}
			_minuteBuffer = currentHour.Minutes;
			_hourBuffer = currentHour.Hours;
		}

		private void CheckPeriod()
		{
			// _periodBuffer starts false, so the first check from StartTicker fires the day events
			// when the clock starts in daytime, and fires nothing when it starts at night.
			if (_periodBuffer != IsDay)
			{
				this.OnPeriodChanged?.Invoke(IsDay);
				MessageDispatcher.SendMessage((IsDay ? "OnDayStart" : "OnNightStart"), 0f);
				EventManager.SetEvent((!IsDay) ? "night" : "default");
			}
			_periodBuffer = IsDay;
		}
	}
}
