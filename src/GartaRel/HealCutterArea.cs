/*
 * Blocks healing on objects its sibling RangeSensor2D detects. Whenever the PXTimer has run out
 * and something is detected, it restarts the timer and calls SetHealBlockByArea on each detected
 * object that has Health.
 */
using SensorToolkit;
using Sirenix.OdinInspector;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
   public class HealCutterArea : MonoBehaviour
   {
      private RangeSensor2D _sensor;
      public float timeBetweenChecks = .8f;
      private Dravirel.Helpers.PXTimer _timer;

      void Start()
      {
         _sensor = GetComponent<RangeSensor2D>();
      }

      private void OnEnable()
      {
         _timer = new Dravirel.Helpers.PXTimer();
         _timer.StartTimer(timeBetweenChecks);
      }

      private void Update()
      {
         // The timer restarts only when targets exist, so after an empty spell the first new
         // target is hit on the next frame.
         if (_timer.IsRunning == false && _sensor.DetectedObjects.Count > 0)
         {
            _timer.StartTimer(timeBetweenChecks);

            foreach (var target in _sensor.DetectedObjects)
            {
               if (target != null && target.GetComponent<Health>() != null)
               {
                  target.GetComponent<Health>().SetHealBlockByArea();
               }
            }
         }
      }
   }
}
