/*
 * Drives a day-cycle HUD from the shared TimeCounter singleton. Start subscribes to its
 * minute-changed event and picks which labels to show for endless versus normal play. Each minute
 * event then moves the sun/moon marker around a circle, rotates and fills the night arc, and
 * rewrites the play-time, clock, day and corruption texts. The display changes only inside that
 * handler, so it moves once per in-game minute.
 */
using JALMEFEN.DayCycle.Time;
using JALMEFEN.Language;
using JALMEFEN.Math;
using JALMEFEN.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Clock
{
    public class ClockUIController : MonoBehaviour
    {
        public Image timer;
        public Image night;
        public TextMeshProUGUI playtime;
        public TextMeshProUGUI time;
        public TextMeshProUGUI day;
        public TextMeshProUGUI corruption;
        public TextMeshProUGUI hp;
        public TextMeshProUGUI damage;

        public GameObject endless;
        public Image endlessProgress;

        public Sprite sun;
        public Sprite moon;

        public float increase = 90;
        public float timerRadius;

        private TimeCounter Time => TimeCounter.Instance;

        private RectTransform _timerTransform;
        
        private void Start()
        {
            _timerTransform = timer.transform as RectTransform;
            Time.OnMinuteChanged += OnMinuteChanged;

            var endless = ScarletScale.Instance.Endless;
            playtime.gameObject.SetActive(!endless);
            this.endless.SetActive(endless);
            // In endless play the clock and day labels replace the play-time label.
            time.gameObject.SetActive(endless);
            day.gameObject.SetActive(endless);
        }

        private void OnMinuteChanged(TimeData obj)
        {
            // Turns the morning start hour into an angle measured from hour 6. For example,
            // MorningStartHour 8 gives (8 - 6) / 24 * 360 = 30 degrees, applied negated to the
            // night arc below.
            var morning = (Time.MorningStartHour - 6f) / 24f * 360f;
            
            // At 15 degrees per hour the marker makes a full turn in 24 hours, and increase shifts
            // the starting angle. For example, timeInFloat 6 with increase 90 gives -180 degrees,
            // and the direction for that angle is scaled by timerRadius.
            _timerTransform.anchoredPosition = PXMath.EulerAngleDecomposition(-Time.timeInFloat * 15 - increase) * timerRadius;

            night.gameObject.transform.localRotation = Quaternion.Euler(0, 0, -morning);
            night.fillAmount = Time.NightPercentage;
            timer.sprite = Time.IsDay ? sun : moon;
            
            playtime.text = PXUtility.SecondsToClockString(Time.TotalTime, true);
            
            time.text = $"{Time.currentHour.Hours}:{Time.currentHour.Minutes:D2}";
            
            day.text = $"{Intl.Get("day", "Day")} {Time.day}";

            // Rises by one every 180 units of TotalTime, starting from 11. For example, TotalTime
            // 400 gives 400 / 180 = 2.2, truncated to 2, so the label shows 13.
            corruption.text = $"{Intl.Get("corruption", "Corruption")} {(int) (Time.TotalTime / 180f) + 11}";
            endlessProgress.fillAmount = Time.EndlessCorruption;
        }
    }
}
