/*
 * Recurring horde event: when corruption is above 4 and below 11, or on map gartarel1, it fires
 * first after startDelay minutes and then every normalDelay minutes. Each firing takes an origin
 * offset from the hero by PXMath.RandomTorusPoint(50f, 60f) and spawns mobAmount pooled mobs in an
 * outward square spiral around it. Every mob targets the hero's position shifted by its own offset
 * from that origin, so the group keeps its shape as it heads for the hero.
 */
using TALSAREL;
using AlmeTro;
using Unity.Mathematics;
using Lean.Pool;
using JALMEFEN.Math;
using TalvoNo;
using UnityEngine;
using AlmeTro.RPG;
using Random = UnityEngine.Random;
using JALMEFEN.UI;

namespace GartaRel
{
    public class RunningEvent : MonoBehaviour
    {
        public float startDelay = 5f;
        public float normalDelay = 2f;

        public AI mobPrefab;

        public int mobAmount = 15;
        public int mobGridDistance = 2;

        private static Vector3 Position => AlmeTro.RPG.Hero.Instance.transform.position;

        public void Start()
        {
            if (ScarletScale.Instance?.currentCorruptionLevel is > 4 and < 11 ||
                ScarletScale.CurrentMapId == "gartarel1")
            {
                Invoke(nameof(StartTimerOnTimerEnd), startDelay * 60);
            }
        }

        private void StartTimerOnTimerEnd()
        {
            DoEvent();
        }

        private void DoEvent()
        {
            // Returning here skips the reschedule below, so a boss fight off the scarletbridge map
            // ends the event chain for this object.
            if (GameManager.Instance != null && GameManager.Instance.bossFightIsHappening && ScarletScale.CurrentMapId != "scarletbridge")
                return;
            
            Invoke(nameof(DoEvent), normalDelay * 60);

            if (AlmeTro.RPG.Hero.Instance == null)
                return;

            var heroPos = Position + PXMath.RandomTorusPoint(50f, 60f);

            var rows = 1;
            var numberOfMobsSpawned = 1;

            var xOff = heroPos.x;
            var yOff = heroPos.y;

            // Each pass steps rows times along x, then rows times along y, then flips sign and
            // grows rows; with mobGridDistance 2 the first six mobs land at (2,0), (2,2), (0,2),
            // (-2,2), (-2,0), (-2,-2) from the origin, and mobAmount 15 stops three mobs into the
            // fourth pass.
            for (int i = 0; i < mobAmount;)
            {
                for (int j = 0; j < rows; j++)
                {
                    if(i == mobAmount)return;

                    float fx = mobGridDistance * numberOfMobsSpawned;
                    xOff = xOff + fx;
                        
                    Spawn(new Vector3(xOff, yOff), new Vector2(xOff - heroPos.x, yOff - heroPos.y));
                    i++;
                }
                for (int j = 0; j < rows; j++)
                {
                    if(i == mobAmount)return;
                    
                    float f = mobGridDistance * numberOfMobsSpawned;
                    yOff = yOff + f;
                
                    Spawn(new Vector3(xOff, yOff), new Vector2(xOff - heroPos.x, yOff - heroPos.y));
                    i++;
                }

                numberOfMobsSpawned *= -1;
                rows++;
            }
            
        }

        public void Spawn(Vector3 v, Vector3 sum)
        {
            var enemy = LeanPool.Spawn(mobPrefab, v, quaternion.identity);
            enemy.SetTarget(AlmeTro.RPG.Hero.Instance.transform.position + sum);
        }
    }
}
