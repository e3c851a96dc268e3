/*
 * Runs a drowning mechanic on the "ocean" map. One second after Start, Init checks the map; on a
 * match it spawns the air bar and cuts MoveSpeed by 30 percent. Until then active is false and
 * Update does nothing. Air drains over time and refills during boss fights; below 1 it costs the
 * hero health on a timer.
 */
using System.Collections.Generic;
using Lean.Pool;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
   public class UnderwaterManager : MonoBehaviour
   {
      public static UnderwaterManager Instance;
      public float air = 100;
      public float airLoseRate = 0.1f;
      private PXTimer _timer;
      private bool active;
      public GameObject progressBar;
      public Transform pivot;
      private GameObject bar;

      private void Awake()
      {
         active = false;
      }

      private void Start()
      {
         Instance = this;
         _timer = new PXTimer();
         _timer.StartTimer(.25f);
         Invoke(nameof(Init), 1);
      }

      private void Init()
      {
         if (ScarletScale.Instance == null) return;
         if (ScarletScale.Instance.currentMap == null) return;
         if (ScarletScale.Instance.currentMap.id != "ocean") return;

         active = true;

         bar = LeanPool.Spawn(progressBar, GameAssets.Instance.ingameCanvas.transform);

         //Swim
         GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("MoveSpeed")
            .AddModifier(new AttributeModifier(-30, "waterslow", 0, JALMEFEN.Stats.AttributeType.BasePercentage));

      }

      private void Update()
      {
         if(active == false) return;
         bar.transform.position = pivot.transform.position;

         if (GameManager.Instance != null && GameManager.Instance.bossFightIsHappening == true)
         {
            air = 100;
            return;
         }
         
         // Air falls airLoseRate per second; at the default 0.1 it drops from 100 to below 1 after
         // 990 seconds.
         air -= airLoseRate * Time.deltaTime;
         air = Mathf.Clamp(air, 0, 100);

         if (air < 1 && _timer.IsRunning == false)
         {
            _timer.StartTimer(1.25f);
            // Each expiry of the 1.25-second timer removes a tenth of max health. Kill is issued
            // only when current health is below 1 and the hero is not already dead.
            Hero.Instance.Health.Remove(Hero.Instance.Health.Attribute.Max * .1f);

            if (Hero.Instance.Health.Attribute.Current < 1)
            {
               //Game Over
               if (Hero.Instance.Health.isDead == false)
               {
                  Hero.Instance.Health.Kill();
               }
            }
         }
      }
   }
}
