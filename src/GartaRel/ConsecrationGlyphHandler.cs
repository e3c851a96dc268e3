/*
 * Keeps the HolyEncouragementAction buff in step with what a child RaySensor2D detects. Every 0.5
 * seconds, if the sensor sees anything, AddBuff is called. On any frame where the sensor sees
 * nothing, RemoveBuff is called. Disabling the component removes the buff as well.
 */
using Dravirel.Helpers;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class ConsecrationGlyphHandler : MonoBehaviour
    {
        private float _timerInterval = 0.5f;
        RaySensor2D _rangeSensor;

        PXTimer _timer;
        void Start()
        {
            _timer = new PXTimer();
            StartTimer();
            _rangeSensor = GetComponentInChildren<RaySensor2D>();
        }

        void StartTimer()
        {
            _timer.StartTimer(_timerInterval, true);
        }

        // Update is called once per frame
        void Update()
        {
            if (!_timer.IsRunning)
            {
                StartTimer();
                if (_rangeSensor.DetectedObjects.Count > 0 && HolyEncouragementAction.Instance != null)
                {
                    HolyEncouragementAction.Instance.AddBuff();
                }
            }

            // Runs every frame rather than on the timer tick, so the buff is removed as soon as
            // the sensor loses all its targets.
            if (_rangeSensor.DetectedObjects.Count == 0 && HolyEncouragementAction.Instance != null)
            {
                HolyEncouragementAction.Instance.RemoveBuff();
            }
        }

        void OnDisable()
        {
            if (HolyEncouragementAction.Instance != null)
            {
                HolyEncouragementAction.Instance.RemoveBuff();
                HolyEncouragementAction.Instance.RemoveBuffTimed(1f);
            }
        }
    }
}
