/*
 * Scans on demand for loose pickups to merge. Each Tick pulses the normally disabled RangeSensor2D
 * once, then sorts eligible XP, Gold and Nightshard pickups into reused lists with running amount
 * totals. Any group is handed to PickupMixer.
 */
using System.Collections.Generic;
using Lean.Pool;
using Dravirel.Helpers;
using SensorToolkit;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using Random = System.Random;

namespace GartaRel
{
   public class PickupMixerSensor : MonoBehaviour
   {
      public RangeSensor2D _sensor2D;
      private List<XPPickUp> mixableXp;
      private List<XPPickUp> mixableNightshard;
      private List<XPPickUp> mixableGold;

      public GameObject mixer;

      public void Awake()
      {
         mixableXp = new List<XPPickUp>();
         mixableNightshard = new List<XPPickUp>();
         mixableGold = new List<XPPickUp>();
      }

      /// <summary>
      /// Exceptions are swallowed, so one failing mixer cannot end PickupMixer's coroutine loop
      /// that calls Tick.
      /// </summary>
      public void Tick()
      {
         try
         {
            HandleSensorLogic();
         }
         catch
         {

         }
      }

      private void HandleSensorLogic()
      {
        
            // The sensor is enabled only around Pulse, so it does no detection between ticks.
            _sensor2D.enabled = true;
            _sensor2D.Pulse();
            _sensor2D.enabled = false;
            mixableXp.Clear();
            mixableGold.Clear();
            mixableNightshard.Clear();

            var amountXp = 0;
            var amountGold = 0;
            var amountNightshard = 0;

            foreach (var o in _sensor2D.DetectedObjects)
            {
               var pickup = o.GetComponent<XPPickUp>();
               // Eligible pickups were dropped more than four seconds ago, are mixable, and are
               // not mixing, tweening or being pulled by XupXup; other currency types are ignored.
               if (pickup != null && Time.time > pickup.dropTimespan + 4 && pickup.isMixable && pickup.mixing == false &&
                   pickup.moving == false && pickup.isXupXup == false)
               {
                  switch (pickup.type)
                  {
                     case CurrencyType.XP:
                        amountXp += pickup.amount;
                        mixableXp.Add(pickup);
                        break;
                     case CurrencyType.Gold:
                        amountGold += pickup.amount;
                        mixableGold.Add(pickup);
                        break;
                     case CurrencyType.Nightshard:
                        amountNightshard += pickup.amount;
                        mixableNightshard.Add(pickup);
                        break;
                  } 
               }
            }

            CreateMixer(mixableXp, CurrencyType.XP, amountXp);
            CreateMixer(mixableGold, CurrencyType.Gold, amountGold);
            CreateMixer(mixableNightshard, CurrencyType.Nightshard, amountNightshard);
      }

      private void CreateMixer(List<XPPickUp> xpPickup, CurrencyType type, int amount)
      {
         // A group needs at least five pickups, so four gold pickups stay put. The merge point is
         // the position of one member, indexed by PXDice.Range.
         if (xpPickup.Count >= 5)
         {
            var up = xpPickup[PXDice.Range(0, xpPickup.Count)];
            PickupMixer.Instance.StartMixingHere(up.transform.position, xpPickup, amount, type);
         }
      }
   }
}
