// Stand-in for Lean Pool (Lean.Pool): one LeanGameObjectPool per prefab; Spawn reuses a despawned clone or
// instantiates a new one, Despawn (optionally delayed, from the player loop) deactivates and stores it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public interface IPoolable
    {
        void OnSpawn();
        void OnDespawn();
    }

    public static class LeanPool
    {
        // Parent of the pools LeanPool creates on first Spawn of a prefab (the game sets it).
        public static GameObject Container;

        internal static readonly Dictionary<GameObject, LeanGameObjectPool> Links = new Dictionary<GameObject, LeanGameObjectPool>();

        static LeanPool() => PlayerLoop.AddReset(() => { Links.Clear(); Container = null; });

        public static GameObject Spawn(GameObject prefab, Transform parent = null, bool worldPositionStays = false)
        {
            if (prefab == null) { Debug.LogError("Attempting to spawn a null prefab."); return null; }
            var t = prefab.transform;
            return worldPositionStays || parent == null
                ? Spawn(prefab, t.position, t.rotation, parent)
                : Link(PoolFor(prefab), p => p.Spawn(t.localPosition, t.localRotation, parent, false));
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (prefab == null) { Debug.LogError("Attempting to spawn a null prefab."); return null; }
            return Link(PoolFor(prefab), p => p.Spawn(position, rotation, parent, true));
        }

        public static T Spawn<T>(T prefab, Transform parent = null, bool worldPositionStays = false) where T : Component
        {
            if (prefab == null) { Debug.LogError("Attempting to spawn a null prefab."); return null; }
            var clone = Spawn(prefab.gameObject, parent, worldPositionStays);
            return clone != null ? clone.GetComponent<T>() : null;
        }

        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent = null) where T : Component
        {
            if (prefab == null) { Debug.LogError("Attempting to spawn a null prefab."); return null; }
            var clone = Spawn(prefab.gameObject, position, rotation, parent);
            return clone != null ? clone.GetComponent<T>() : null;
        }

        public static void Despawn(Component clone, float delay = 0f)
        {
            if (clone != null) Despawn(clone.gameObject, delay);
        }

        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (clone == null) return;
            if (Links.TryGetValue(clone, out var pool) && pool != null) { pool.Despawn(clone, delay); return; }
            Links.Remove(clone);
            Debug.LogWarning("You're attempting to despawn " + clone.name + ", but it wasn't spawned from a pool. It will be destroyed instead.", clone);
            Object.Destroy(clone, delay);
        }

        // Stops tracking the clone: it belongs to no pool any more.
        public static void Detach(Component clone)
        {
            if (clone == null) return;
            var go = clone.gameObject;
            if (Links.TryGetValue(go, out var pool)) { Links.Remove(go); if (pool != null) pool.Forget(go); }
        }

        static GameObject Link(LeanGameObjectPool pool, System.Func<LeanGameObjectPool, GameObject> spawn)
        {
            var clone = spawn(pool);
            if (clone != null) Links[clone] = pool;
            return clone;
        }

        static LeanGameObjectPool PoolFor(GameObject prefab)
        {
            var pool = LeanGameObjectPool.Find(prefab);
            if (pool != null) return pool;
            var go = new GameObject("LeanPool (" + prefab.name + ")");
            if (Container != null) go.transform.SetParent(Container.transform, false);
            pool = go.AddComponent<LeanGameObjectPool>();
            pool.Prefab = prefab;
            return pool;
        }
    }

    public class LeanGameObjectPool : MonoBehaviour
    {
        public enum NotificationType { None, SendMessage, BroadcastMessage, IPoolable, BroadcastIPoolable }

        public GameObject Prefab;
        public NotificationType Notification = NotificationType.IPoolable;
        /// <summary>
        /// Nothing in this stub preloads on its own; clones are only created ahead of time when
        /// PreloadBatched is called. Lean Pool's pool preloads when it awakes.
        /// </summary>
        public int Preload;
        public int Capacity;
        public bool Recycle;
        public bool Warnings = true;

        static readonly List<LeanGameObjectPool> Instances = new List<LeanGameObjectPool>();
        static LeanGameObjectPool() => PlayerLoop.AddReset(() => Instances.Clear());

        readonly List<GameObject> spawned = new List<GameObject>();
        readonly List<GameObject> despawned = new List<GameObject>();
        readonly List<(GameObject clone, float life)> delayed = new List<(GameObject, float)>();

        public int Spawned => spawned.Count;
        public int Despawned => despawned.Count;
        public int Total => spawned.Count + despawned.Count;

        protected virtual void OnEnable() { if (!Instances.Contains(this)) Instances.Add(this); }
        protected virtual void OnDisable() => Instances.Remove(this);

        internal static LeanGameObjectPool Find(GameObject prefab)
        {
            Instances.RemoveAll(p => p == null);
            foreach (var p in Instances) if (p.Prefab == prefab) return p;
            return null;
        }

        // Preloads a batch of clones per frame until Preload clones exist.
        public void PreloadBatched()
        {
            if (!Instances.Contains(this)) Instances.Add(this);
            if (Prefab == null) { if (Warnings) Debug.LogWarning("Attempting to preload a pool with no prefab.", this); return; }
            StartCoroutine(PreloadRoutine(10));
        }

        IEnumerator PreloadRoutine(int batch)
        {
            while (Total < Preload)
            {
                for (int i = 0; i < batch && Total < Preload; i++) despawned.Add(NewClone(Vector3.zero, Quaternion.identity, transform, false, false));
                yield return null;
            }
        }

        internal GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent, bool world)
        {
            GameObject clone = null;
            while (despawned.Count > 0 && clone == null)
            {
                clone = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
            }
            if (clone != null)
            {
                Place(clone.transform, position, rotation, parent, world);
                clone.SetActive(true);
            }
            else if (Capacity > 0 && Total >= Capacity)
            {
                if (!Recycle || spawned.Count == 0)
                {
                    if (Warnings) Debug.LogWarning("The pool of " + Prefab.name + " reached its capacity.", this);
                    return null;
                }
                clone = spawned[0];
                spawned.RemoveAt(0);
                Notify(clone, false);
                Place(clone.transform, position, rotation, parent, world);
            }
            else clone = NewClone(position, rotation, parent, world, true);
            spawned.Add(clone);
            Notify(clone, true);
            return clone;
        }

        GameObject NewClone(Vector3 position, Quaternion rotation, Transform parent, bool world, bool active)
        {
            var clone = world ? Instantiate(Prefab, position, rotation, parent) : Instantiate(Prefab, parent, false);
            clone.name = Prefab.name;
            if (!world) Place(clone.transform, position, rotation, parent, false);
            if (!active) clone.SetActive(false);
            return clone;
        }

        static void Place(Transform t, Vector3 position, Quaternion rotation, Transform parent, bool world)
        {
            t.SetParent(parent, false);
            if (world) { t.position = position; t.rotation = rotation; }
            else { t.localPosition = position; t.localRotation = rotation; }
        }

        internal void Despawn(GameObject clone, float delay)
        {
            if (delay > 0f)
            {
                int i = delayed.FindIndex(d => d.clone == clone);
                if (i < 0) delayed.Add((clone, delay));
                else if (delay < delayed[i].life) delayed[i] = (clone, delay);
                return;
            }
            delayed.RemoveAll(d => d.clone == clone);
            if (!spawned.Remove(clone))
            {
                if (Warnings) Debug.LogWarning("You're attempting to despawn " + clone.name + ", but it's already despawned.", clone);
                return;
            }
            Notify(clone, false);
            clone.SetActive(false);
            clone.transform.SetParent(transform, false);
            despawned.Add(clone);
        }

        internal void Forget(GameObject clone)
        {
            spawned.Remove(clone);
            despawned.Remove(clone);
            delayed.RemoveAll(d => d.clone == clone);
        }

        // Delayed despawns count down in scaled time.
        protected virtual void Update()
        {
            for (int i = delayed.Count - 1; i >= 0; i--)
            {
                if (i >= delayed.Count) continue;
                var (clone, life) = delayed[i];
                life -= Time.deltaTime;
                if (life > 0f) { delayed[i] = (clone, life); continue; }
                delayed.RemoveAt(i);
                if (clone != null) Despawn(clone, 0f);
            }
        }

        void Notify(GameObject clone, bool spawn)
        {
            string message = spawn ? "OnSpawn" : "OnDespawn";
            switch (Notification)
            {
                case NotificationType.SendMessage: clone.SendMessage(message, SendMessageOptions.DontRequireReceiver); break;
                case NotificationType.BroadcastMessage: clone.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver); break;
                case NotificationType.IPoolable:
                    foreach (var p in clone.GetComponents<IPoolable>()) { if (spawn) p.OnSpawn(); else p.OnDespawn(); }
                    break;
                case NotificationType.BroadcastIPoolable:
                    foreach (var p in clone.GetComponentsInChildren<IPoolable>(true)) { if (spawn) p.OnSpawn(); else p.OnDespawn(); }
                    break;
            }
        }
    }
}
