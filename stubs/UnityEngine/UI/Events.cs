// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners only. Persistent (inspector-wired)
// calls do not exist here; the host or a test adds listeners with AddListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls.RemoveAll(c => c.Equals(call)); }
        // A snapshot, so listeners added or removed during Invoke take effect from the next Invoke (as in Unity).
        protected Delegate[] Calls() => m_Calls.ToArray();

        public void RemoveAllListeners() => m_Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (var c in Calls()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls()) ((UnityAction<T0, T1>)c)(arg0, arg1); }
    }
}
