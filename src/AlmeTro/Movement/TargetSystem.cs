/*
 * Keeps a distance-sorted list of the objects seen by the attached 2D range sensor and, while
 * active, takes the nearest one as the current target. The list is rebuilt whenever the sensor
 * reports a detection and also every refreshTime seconds by a coroutine. Only that periodic
 * rebuild drops objects that are no longer detected. Start publishes the singleton Instance, so
 * other code cannot rely on it earlier. Debug mode draws the target and the sensor range in game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;
using Drawing;

namespace AlmeTro.Movement
{
    public class TargetSystem : MonoBehaviour
    {
        public static TargetSystem Instance;
        public float refreshTime = 1f;
        public bool active = true;
        public int cursor;
        public GameObject target;
        private RangeSensor2D _sensor;
        public List<GameObject> targetList = new List<GameObject>();
        public bool debugEnabled;
        public bool HasTarget => target != null;
        private PXSpacialOrientation Input => JALMEFEN.Input.PXInputManager.Input;

        void Start()
        {
            Instance = this;
            _sensor= GetComponent<RangeSensor2D>();
            _sensor.OnDetected.AddListener(OnSensorChange);
            StartCoroutine("SortTargets");
        }

        private void OnSensorChange(GameObject target, Sensor sensor)
        {
            CalculateTargetList();
        }

        private IEnumerator SortTargets()
        {
            while (true)
            {
                 CalculateTargetList();
                yield return new WaitForSeconds(refreshTime);
            }
        }

        public void CalculateTargetList(bool deathCheck = false)
        {
            // Sorted nearest first, so index 0 is the closest detected object.
            targetList = _sensor.DetectedObjects.OrderBy(t => Vector2.Distance(t.transform.position, transform.position)).ToList();
            if (deathCheck)
            {
                // Drops destroyed entries and entries whose Health is already processing death.
                // Each entry needs a Health component.
                targetList = targetList.Where(t =>
                {
                    if (t != null && !t.GetComponent<Health>().ProcessingDeathAlready) return true;
                    return false;
                }).ToList();
            }
        }

        void Update()
        {
            if (active)
            {
                // The cursor is reset on every active frame, so GetTarget always picks the nearest
                // entry.
                cursor = 0;
                GetTarget();
            }

            if (debugEnabled)
            {
                if(target!=null)
                    Draw.ingame.SolidCircleXY(target.transform.position, 0.2f);
                Draw.ingame.CircleXY(transform.position, _sensor.SensorRange);
            }

        }

        public void GetTarget()
        {
            if (targetList.Count > 0)
            {
                target = targetList[0];
               return;
            }
            target = null;
        }
    }
}
