// Stand-in for SensorToolkit.TriggerSensor2D: detects what overlaps the trigger collider(s) on its GameObject, from the
// OnTriggerEnter2D / OnTriggerExit2D messages that Physics2D sends.
using System.Collections.Generic;
using UnityEngine;

namespace SensorToolkit
{
    public class TriggerSensor2D : Sensor
    {
        public SensorMode DetectionMode;

        readonly List<Collider2D> inside = new List<Collider2D>();

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!inside.Contains(other)) inside.Add(other);
            Pulse();
        }

        void OnTriggerExit2D(Collider2D other)
        {
            inside.Remove(other);
            Pulse();
        }

        // Drops colliders that were destroyed or switched off, and refreshes the detected set.
        public override void Pulse()
        {
            inside.RemoveAll(c => c == null || !c.Live);
            var now = new List<GameObject>();
            foreach (var col in inside)
            {
                var go = Target(col, DetectionMode);
                if (go != null) now.Add(go);
            }
            UpdateDetected(now);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            inside.Clear();
        }
    }
}
