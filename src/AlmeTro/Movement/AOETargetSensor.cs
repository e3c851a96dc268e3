using System.Linq;
using SensorToolkit;
using UnityEngine;

namespace AlmeTro.Movement
{
    /// <summary>
    /// The sensor on the gamepad's area reticle: the area skills land on the mob nearest to it, or on the reticle.
    /// </summary>
    [RequireComponent(typeof(RangeSensor2D))]
    public class AOETargetSensor : MonoBehaviour
    {
        public static AOETargetSensor Instance;

        private RangeSensor2D _sensor;

        /// <summary>
        /// The last sensor to wake becomes Instance.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            _sensor = GetComponent<RangeSensor2D>();
        }

        /// <summary>
        /// Returns the nearest active detected object to the reticle. Destroyed or inactive ones
        /// are skipped, and with none the reticle's own position is returned.
        /// </summary>
        public Vector3 GetMobPosition()
        {
            var mob = _sensor.DetectedObjects
                .Where(o => o != null && o.activeInHierarchy)
                .OrderBy(o => Vector2.Distance(o.transform.position, transform.position))
                .FirstOrDefault();

            return mob != null ? mob.transform.position : transform.position;
        }
    }
}
