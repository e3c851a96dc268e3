// Stand-in for SensorToolkit's Sensor base class: the detected set, the tag filter and the detection events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SensorToolkit
{
    // The same enum as the game's src/SensorToolkit/SensorMode.cs (a copy of the package's): what a sensor reports for a collider.
    public enum SensorMode { Colliders, RigidBodies }

    [Serializable]
    public class SensorEventHandler : UnityEvent<GameObject, Sensor> { }

    public abstract class Sensor : MonoBehaviour
    {
        public delegate void SensorUpdateHandler();
        public event SensorUpdateHandler OnSensorUpdate;

        public SensorEventHandler OnDetected = new SensorEventHandler();
        public SensorEventHandler OnLostDetection = new SensorEventHandler();
        public bool EnableTagFilter;
        public string[] AllowedTags;

        // What the last pulse found; the getters return a fresh list without destroyed objects.
        readonly List<GameObject> detected = new List<GameObject>();
        protected virtual bool SortByDistance => true;

        public abstract void Pulse();

        public virtual List<GameObject> DetectedObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (var go in detected) if (go != null) list.Add(go);
                if (SortByDistance)
                {
                    Vector3 p = transform.position;
                    list.Sort((a, b) => (a.transform.position - p).sqrMagnitude.CompareTo((b.transform.position - p).sqrMagnitude));
                }
                return list;
            }
        }

        public List<GameObject> DetectedObjectsOrderedByDistance => DetectedObjects;

        // The GameObject a sensor reports for a collider, or null when the mode or the tag filter rules it out.
        protected GameObject Target(Collider2D col, SensorMode mode)
        {
            GameObject go = col.gameObject;
            if (mode == SensorMode.RigidBodies)
            {
                var body = col.attachedRigidbody;
                go = body != null ? body.gameObject : null;
            }
            if (go == null) return null;
            if (EnableTagFilter && (AllowedTags == null || Array.IndexOf(AllowedTags, go.tag) < 0)) return null;
            return go;
        }

        // Replaces the detected set, raising OnLostDetection for what left and OnDetected for what came, then OnSensorUpdate.
        protected void UpdateDetected(List<GameObject> now)
        {
            var before = new List<GameObject>(detected);
            detected.Clear();
            foreach (var go in now) if (go != null && !detected.Contains(go)) detected.Add(go);
            foreach (var go in before)
                if (go != null && !detected.Contains(go)) OnLostDetection.Invoke(go, this);
            foreach (var go in detected.ToArray())
                if (!before.Contains(go) && go != null) OnDetected.Invoke(go, this);
            OnSensorUpdate?.Invoke();
        }

        protected virtual void OnDisable() => detected.Clear();
    }
}
