// Stand-in for SensorToolkit.RangeSensor2D: detects the colliders on DetectsOnLayers within SensorRange of its position.
using System.Collections.Generic;
using UnityEngine;

namespace SensorToolkit
{
    public class RangeSensor2D : Sensor
    {
        public enum UpdateMode { FixedInterval, Manual }

        public float SensorRange = 10f;
        public LayerMask DetectsOnLayers;
        public SensorMode DetectionMode;
        public UpdateMode SensorUpdateMode;
        public float CheckInterval = 1f;

        float sinceCheck = float.PositiveInfinity;

        // FixedInterval pulses on the first frame after being enabled, then every CheckInterval seconds.
        protected virtual void OnEnable() => sinceCheck = float.PositiveInfinity;

        protected virtual void Update()
        {
            if (SensorUpdateMode != UpdateMode.FixedInterval) return;
            sinceCheck += Time.deltaTime;
            if (sinceCheck < CheckInterval) return;
            sinceCheck = 0f;
            Pulse();
        }

        public override void Pulse()
        {
            var now = new List<GameObject>();
            foreach (var col in Physics2D.OverlapCircleAll(transform.position, SensorRange, DetectsOnLayers))
            {
                var go = Target(col, DetectionMode);
                if (go != null) now.Add(go);
            }
            UpdateDetected(now);
        }
    }
}
