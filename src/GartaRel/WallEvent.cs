/*
 * Runs a repeating mob wave. On qualifying maps, after startDelay minutes it spawns mobAmount
 * pooled mobs on an ellipse around the hero and removes them duration seconds later. DoEvent
 * reschedules itself every normalDelay minutes through Invoke, and the chain ends when a call
 * returns early during a boss fight on any map other than scarletbridge.
 */
using Lean.Pool;
using JALMEFEN.Math;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;
using System.Collections.Generic;

namespace GartaRel
{
    public class WallEvent : MonoBehaviour
    {
        public GameObject mobPrefab;
        public float startDelay = 5f;//In minutes
        public float normalDelay = 2f;
        public int mobAmount = 15;
        public float playerDistance = 10;
        /// <summary>
        /// Passed to Invoke unchanged, so it is in seconds.
        /// </summary>
        public float duration = 30;

        List<GameObject> _current = new List<GameObject>();

        void Start()
        {
            // The map qualifies when the corruption level is 7 to 10 inclusive, or when the map id
            // is gartarel1 whatever the level.
            if ((ScarletScale.Instance != null
                && ScarletScale.Instance.currentCorruptionLevel > 6
                && ScarletScale.Instance.currentCorruptionLevel < 11)
                || ScarletScale.CurrentMapId == "gartarel1")
            {
                Invoke("StartTimerOnTimerEnd", startDelay * 60f);
            }
        }

        void StartTimerOnTimerEnd()
        {
            DoEvent();
        }

        void DoEvent()
        {
            if (GameManager.Instance != null && GameManager.Instance.bossFightIsHappening && ScarletScale.CurrentMapId != "scarletbridge")
            {
                return;
            }
            Invoke("DoEvent", normalDelay * 60f);
            for (int i = 0; i < mobAmount; i++)
            {
                // Mob i is placed at angle i*360/mobAmount, so 15 mobs sit 24 degrees apart; the
                // direction is scaled componentwise by (1.3×playerDistance, playerDistance).
                var offset = (Vector3)(PXMath.EulerAngleDecomposition((i * 360f) / mobAmount) * new Vector2(playerDistance*1.3f, playerDistance));
                _current.Add(LeanPool.Spawn(mobPrefab, Hero.Instance.transform.position + offset, Quaternion.identity));
            }
            // Despawn clears the whole list, so if duration exceeds the repeat delay, an earlier
            // Despawn also removes the newer wave.
            Invoke("Despawn", duration);
        }

        void Despawn()
        {
            foreach (var x in _current)
            {
                LeanPool.Despawn(x);
            }
            _current.Clear();
        }
    }

}
