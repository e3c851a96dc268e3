// Stand-in for SensorToolkit.RaySensor2D: casts a ray of Length along Direction and detects the colliders it crosses on
// DetectsOnLayers, nearest first, stopping at the first collider on ObstructedByLayers.
using System.Collections.Generic;
using UnityEngine;

namespace SensorToolkit
{
    public class RaySensor2D : Sensor
    {
        public enum UpdateMode { EachFrame, Manual }

        public float Length = 5f;
        public Vector2 Direction = Vector2.up;
        public bool WorldSpace;
        public LayerMask ObstructedByLayers;
        public LayerMask DetectsOnLayers;
        public SensorMode DetectionMode;
        public UpdateMode SensorUpdateMode;

        readonly List<RaycastHit2D> detectedHits = new List<RaycastHit2D>();
        protected override bool SortByDistance => false; // kept in ray order

        public RaycastHit2D ObstructionRayHit { get; private set; }
        public GameObject ObstructedBy => ObstructionRayHit.collider != null ? ObstructionRayHit.collider.gameObject : null;
        // The nearest detected hit (an empty hit when nothing is detected).
        public RaycastHit2D SingleHit => detectedHits.Count > 0 ? detectedHits[0] : default;

        protected virtual void Update()
        {
            if (SensorUpdateMode == UpdateMode.EachFrame) Pulse();
        }

        public override void Pulse()
        {
            Vector2 dir = WorldSpace ? Direction : (Vector2)transform.TransformDirection(Direction);
            detectedHits.Clear();
            ObstructionRayHit = default;
            var now = new List<GameObject>();
            foreach (var hit in Physics2D.RaycastAll(transform.position, dir, Length, DetectsOnLayers | ObstructedByLayers))
            {
                int bit = 1 << hit.collider.gameObject.layer;
                var go = (DetectsOnLayers & bit) != 0 ? Target(hit.collider, DetectionMode) : null;
                if (go != null && !now.Contains(go)) { now.Add(go); detectedHits.Add(hit); }
                if ((ObstructedByLayers & bit) != 0) { ObstructionRayHit = hit; break; }
            }
            UpdateDetected(now);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            detectedHits.Clear();
            ObstructionRayHit = default;
        }
    }
}
