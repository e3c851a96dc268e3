/*
 * Heals every object with Health that its sibling RangeSensor2D detects, adding heal once per
 * timeBetweenHeal seconds. OnEnable rebuilds and starts the PXTimer, so a reused object waits a
 * full interval before its first heal.
 */
using Lean.Pool;
using Dravirel.Helpers;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
   public class MobHealer : MonoBehaviour
   {
      public float heal = 1;
      public float timeBetweenHeal = .8f;
      private SensorToolkit.RangeSensor2D _sensor;
      private PXTimer _timer;

      void Start()
      {
         _sensor = GetComponent<SensorToolkit.RangeSensor2D>();
      }

      private void OnEnable()
      {
         _timer = new PXTimer();
         _timer.StartTimer(timeBetweenHeal);
      }

      private void Update()
      {
         // The timer restarts only while targets exist, so the first target after an empty spell
         // is healed on the next frame.
         if (_timer.IsRunning == false && _sensor.DetectedObjects.Count > 0)
         {
            _timer.StartTimer(timeBetweenHeal);

            foreach (var target in _sensor.DetectedObjects)
            {
               if (target != null && target.GetComponent<Health>() != null)
               {
                  target.GetComponent<Health>().Add(heal, true, false, true);
               }
            }          
         }
      }

      private void PoolDespawn()
      {
         LeanPool.Despawn(gameObject);
      }
   }
}
