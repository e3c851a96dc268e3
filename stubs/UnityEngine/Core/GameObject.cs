// Stand-in for UnityEngine.GameObject: component list, activation cascade, tags/layers, static Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true;
        internal bool isAsset, dying;
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = SceneManager.CurrentHandle;
            tr = (Transform)World.Construct(typeof(Transform), this);
            components.Add(tr);
            World.objects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parent is null || tr.parent.gameObject.activeInHierarchy);
        public Scene scene => isAsset ? default : new Scene(tr.root.gameObject.sceneHandle);   // prefab assets have no scene
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            World.RefreshTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // Adding a Transform returns the existing one instead of failing with an error and
                // null as in Unity. Asking for a RectTransform swaps it in, as Unity does.
                if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith((RectTransform)World.Construct(type, this));
                return tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in req.types)
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = World.Construct(type, this);
            Cloner.FillNeverNull(c);
            components.Add(c);
            World.Refresh(c);
            return c;
        }

        IEnumerable<Component> Live => components.Where(c => !c.destroyed);
        public T GetComponent<T>() { foreach (var c in Live) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => Live.Where(type.IsInstanceOfType).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Live.OfType<T>()); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in tr.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => SelfAndAncestors(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray();

        // ---- messages ----
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Internal.Messaging.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var g in SelfAndDescendants(false).ToList()) any |= Internal.Messaging.Send(g, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"BroadcastMessage {methodName} has no receiver!");
        }

        // ---- static lookup (active scene objects only, like Unity) ----
        static IEnumerable<GameObject> ActiveObjects => World.objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy);
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var g in ActiveObjects)
                    if (g.tr.parent is null && g.name == parts[0])
                    {
                        var t = parts.Length > 1 ? g.tr.Find(parts[1]) : g.tr;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return ActiveObjects.FirstOrDefault(g => g.name == name);
        }
        /// <summary>
        /// An undefined tag just finds nothing, unlike Unity, which throws UnityException.
        /// </summary>
        public static GameObject FindWithTag(string tag) => ActiveObjects.FirstOrDefault(g => g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => ActiveObjects.Where(g => g.tag == tag).ToArray();
    }
}
