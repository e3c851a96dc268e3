// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: ownership, enabled state, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live, started, dying;
        protected Component() { go = World.constructingOwner; }

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        /// <summary>
        /// This stub only compares strings, so a tag that is not defined gives false; Unity checks
        /// the tag against the project's tag list and reports an undefined one.
        /// </summary>
        public bool CompareTag(string tag) => go.tag == tag;
        internal virtual bool isEnabledSelf => true;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(false, results);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => go.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;
        internal override bool isEnabledSelf => enabledSelf;
        public bool enabled
        {
            get => enabledSelf;
            set { if (enabledSelf == value) return; enabledSelf = value; World.Refresh(this); }
        }
        public bool isActiveAndEnabled => live;
    }

    public class MonoBehaviour : Behaviour
    {

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = LifeCycle.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started on {name}"); return null; }
            var routine = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            return routine == null ? null : Coroutine.Start(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Coroutine.Stop(this, c => c == routine);
        public void StopCoroutine(string methodName) => Coroutine.Stop(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Coroutine.Stop(this, c => true);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => World.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => World.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => World.CancelInvokes(this, methodName);
        public bool IsInvoking() => World.invokes.Exists(i => !i.dead && i.owner == (object)this);
        public bool IsInvoking(string methodName) => World.invokes.Exists(i => !i.dead && i.owner == (object)this && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
