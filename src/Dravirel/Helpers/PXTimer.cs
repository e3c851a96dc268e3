using System;
using UnityEngine;

namespace Dravirel.Helpers
{
    /// <summary>
    /// A timer you poll. It runs on the game's (scaled) time, so it stops while the game is frozen.
    /// </summary>
    [Serializable]
    public class PXTimer
    {
        /// <summary>
        /// Only Evaluate raises this, and only when the timer was started with notifyOnEnd.
        /// </summary>
        public event System.Action OnTimerEnd;

        private float _startTime;
        /// <summary>
        /// A duration of 0 or less ends at once: NormalizedTime reads 1 and Countdown reads 0.
        /// </summary>
        private float _duration;
        private bool _started;
        private bool _notifyOnEnd;

        /// <summary>
        /// True from StartTimer until its time is up (or ClearTimer).
        /// </summary>
        public bool IsRunning => _started && Time.time < _startTime + _duration;

        /// <summary>
        /// Seconds left, 0 when it is not running.
        /// </summary>
        public float RemainTime => _started ? Mathf.Max(0f, _startTime + _duration - Time.time) : 0f;

        /// <summary>
        /// Elapsed part of the duration, from 0 to 1.
        /// </summary>
        public float NormalizedTime => !_started ? 0f : _duration > 0f ? Mathf.Clamp01((Time.time - _startTime) / _duration) : 1f;

        /// <summary>
        /// Part of the duration left, from 1 down to 0.
        /// </summary>
        public float Countdown => _started && _duration > 0f ? RemainTime / _duration : 0f;

        /// <summary>
        /// The seconds left as text, with a decimal under one second.
        /// </summary>
        public string TimeText => RemainTime < 1f ? RemainTime.ToString("0.0") : Mathf.CeilToInt(RemainTime).ToString();

        /// <summary>
        /// Starts (or restarts) the timer.
        /// </summary>
        /// <param name="time">Duration in seconds</param>
        /// <param name="notifyOnEnd">Evaluate fires OnTimerEnd once the time is up</param>
        public void StartTimer(float time, bool notifyOnEnd = false)
        {
            // Time.time is scaled time, so time under timeScale 0 does not count. Started at 10
            // with 5 s, it runs until Time.time reaches 15.
            _startTime = Time.time;
            _duration = time;
            _started = true;
            _notifyOnEnd = notifyOnEnd;
        }

        /// <summary>
        /// Checks the timer: once its time is up it stops and fires OnTimerEnd.
        /// </summary>
        public void Evaluate()
        {
            // Nothing happens until the time is up, and nothing fires by itself: the owner has to
            // keep polling Evaluate.
            if (!_started || IsRunning) return;

            // This is cleared before the event, so a handler can call StartTimer again without the
            // restart being undone.
            _started = false;

            if (_notifyOnEnd)
            {
                OnTimerEnd?.Invoke();
            }
        }

        /// <summary>
        /// Stops the timer without firing OnTimerEnd.
        /// </summary>
        public void ClearTimer()
        {
            _started = false;
        }
    }
}
