/*
 * Every checkInterval seconds, heals each object with Health seen by the inspector-assigned
 * RangeSensor2D by healingAmount, and shows CurseDirector's heal effect on it. The PXTimer
 * restarts on every expiry, whether or not anything is in range.
 */
using Lean.Pool;
using Dravirel.Helpers;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.Serialization;

namespace GartaRel
{
   public class HealingArea : MonoBehaviour
   {
      public float healingAmount = 10;
      public float checkInterval = 3;
      private PXTimer _timer = new PXTimer();
      public SensorToolkit.RangeSensor2D sensor;

      private void Awake()
      {
         _timer.StartTimer(checkInterval);
      }

      void Update()
      {
         if (!_timer.IsRunning)
         {
            _timer.StartTimer(checkInterval);
            DetectAndHeal();
         }
      }

      void DetectAndHeal()
      {
         foreach (var player in sensor.DetectedObjects)
         {
            // Each target has its own try, so an exception on one is logged and the rest are still
            // healed.
            try
            {
               var hp = player.GetComponent<Health>();
               if (hp != null)
               {
                  hp.Add(healingAmount, false, false, true);
                  CurseDirector.Instance.ShowHealFXOnTarget(hp.transform);
               }
            }
            catch (System.Exception e)
            {
               Debug.LogError(e);
            }
         }
      }
   }
}
