/*
 * Merges clusters of dropped pickups around the hero. Two seconds after Start, SensorRoutine
 * places twelve PickupMixerSensor objects in a ring under the hero, then MixerRoutine ticks them
 * in turn forever. A sensor that finds enough pickups calls StartMixingHere, which pulls them to
 * one point, spawns one pickup with their summed amount and despawns the originals.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Pool;
using SensorToolkit;
using Sirenix.OdinInspector;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
   public class PickupMixer : MonoBehaviour
   {
      public static PickupMixer Instance;
      public GameObject mixer;
      public GameObject mixerFX;
      public GameObject nightShardMixerFX;
      public GameObject goldMixerFX;
      public GameObject xpMixerPickup;
      public GameObject nightshardMixerPickup;
      public GameObject goldMixerPicukup;
      public int QuadrantSize = 5;
      private float radian;
      private Vector2 point;
      private Vector2 origin;

      private void Start()
      {
         Instance = this;
         Invoke(nameof(Increment), 2);
      }

      public List<PickupMixerSensor> mixers = new List<PickupMixerSensor>();

      public void Increment()
      {
         StartCoroutine(SensorRoutine());
      }

      public IEnumerator SensorRoutine()
      {
         // The ring is centred on the hero's position at this moment, but each mixer is parented
         // to the hero, so the ring moves with it afterwards.
         origin = Hero.Instance.transform.position;

         radian = 0;
         point = origin;
         // There are twelve steps of 30 degrees; radian grows before use, so the first point is at
         // 30 degrees and the last at 360.
         for (var i = 0; i < 12; i++)
         {
            radian += 30 * Mathf.Deg2Rad;
            float dist = 8.5f;
            float x = Mathf.Sin(radian);
            float y = Mathf.Cos(radian);

            for (int j = 2; j < 3; j++)
            {
               // The inner loop runs once, with j equal to 2, so the offset is (cos, sin) of
               // radian times 17; at 90 degrees the mixer sits 17 units straight above the origin.
               point = new Vector2(origin.x, origin.y) + new Vector2(y, x) * (dist * j);
               GetQuadrant(point);
               var _mixer = Instantiate(mixer, point, Quaternion.identity,
                  Hero.Instance.transform);
               var sensor = _mixer.GetComponent<RangeSensor2D>();
               // Clamp(2, 0, 1.5) is 1.5, so each mixer's range becomes 1.5 times its prefab
               // value.
               sensor.SensorRange = sensor.SensorRange * Mathf.Clamp(j, 0, 1.5f);
               // Sensors start disabled; PickupMixerSensor enables each one only for a single
               // pulse per tick.
               sensor.enabled = false;
               mixers.Add(_mixer.GetComponent<PickupMixerSensor>());
             
                  
            }
         }

         Invoke(nameof(MixerRoutineStarter), .1f);

         yield return null;
      }
      
      public void MixerRoutineStarter()
      {
         StartCoroutine(MixerRoutine());
      }

      /// <summary>
      /// Ticks one mixer every 0.3 seconds, so each of twelve mixers is scanned about every 3.6
      /// seconds; with an empty list it yields once per frame.
      /// </summary>
      private IEnumerator MixerRoutine()
      {
         while (true)
         {
            for (var index = 0; index < mixers.Count; index++)
            {
               mixers[index].Tick();
               yield return new WaitForSeconds(.3f);
            }

            yield return null;
         }
      }


      public void StartMixingHere(Vector2 position, List<XPPickUp> pickups, int amount, CurrencyType currencyType)
      {
         // The caller clears its lists on its next tick, so a copy is kept. Setting mixing stops
         // these pickups from being regrouped or pulled by XupXup meanwhile.
         List<XPPickUp> tempList = new List<XPPickUp>();
         foreach (var pickUp in pickups)
         {
            pickUp.mixing = true;
            tempList.Add(pickUp);
         }

         StartCoroutine(MixingRoutine(position, tempList, amount, currencyType));
      }

      /// <summary>
      /// The effect prefab matches the currency. The pickups tween to position over one second, and
      /// then one pickup with the merged amount replaces them.
      /// </summary>
      private IEnumerator MixingRoutine(Vector2 position, List<XPPickUp> pickups, int amount, CurrencyType currencyType)
      {
         GameObject mixerFXInstance = null;
         switch (currencyType)
         {
            case CurrencyType.XP:
               mixerFXInstance = LeanPool.Spawn(mixerFX, position, Quaternion.identity);
               break;
            case CurrencyType.Gold:
               mixerFXInstance = LeanPool.Spawn(goldMixerFX, position, Quaternion.identity);
               break;
            case CurrencyType.Nightshard:
               mixerFXInstance = LeanPool.Spawn(nightShardMixerFX, position, Quaternion.identity);
               break;
         }

         mixerFXInstance.GetComponent<ParticleSystem>().Play();
         foreach (var pickup in pickups)
         {
            pickup.transform.DOMove(position, 1);
         }

         yield return new WaitForSeconds(1);

         GameObject instance = null;

         switch (currencyType)
         {
            case CurrencyType.XP:
               instance = LeanPool.Spawn(xpMixerPickup, position, Quaternion.identity);
               break;
            case CurrencyType.Gold:
               instance = LeanPool.Spawn(goldMixerPicukup, position, Quaternion.identity);
               break;
            case CurrencyType.Nightshard:
               instance = LeanPool.Spawn(nightshardMixerPickup, position, Quaternion.identity);
               break;
         }


         // Init records a fresh drop time and the amount; activated lets a later XupXup message
         // re-enable it.
         instance.GetComponent<XPPickUp>().Init(amount);
         instance.GetComponent<XPPickUp>().activated = true;
         LeanPool.Despawn(mixerFXInstance,0);
         foreach (var pickup in pickups)
         {
            pickup.activated = false;
            LeanPool.Despawn(pickup.gameObject,0);
         }
      }

      /// <summary>
      /// Grid cell of QuadrantSize units, using ceiling division; with size 5, (7, -3) maps to (2,
      /// 0).
      /// </summary>
      public Vector2Int GetQuadrant(Vector2 position)
      {
         return new Vector2Int(Mathf.CeilToInt(position.x / QuadrantSize), Mathf.CeilToInt(position.y / QuadrantSize));
      }
   }
}
