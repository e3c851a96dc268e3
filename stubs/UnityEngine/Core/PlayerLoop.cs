// Stand-in for Unity's player loop and Time: the host drives frames with PlayerLoop.Step(dt); lifecycle messages
// (Awake/OnEnable/Start/Update/...) are found by name via reflection like Unity; Invoke, Destroy and coroutines run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each Step handles pending scene loads, advances Time, runs pending Start calls, and then
    /// runs as many fixed steps as the accumulated time covers (FixedUpdate, fixed hooks, fixed
    /// coroutines). It then runs Update, registered update hooks, Invoke timers, frame coroutines,
    /// LateUpdate, end-of-frame coroutines, due destroys, and scene loads again. World holds the
    /// shared state: every object, the live enabled behaviours, and pending Start, Invoke and
    /// Destroy work. Refresh moves each component through Awake, OnEnable and OnDisable as activity
    /// changes. Reset tears all of this down but keeps the hooks added with AddUpdate,
    /// AddFixedUpdate and AddReset.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly List<Action> updates = new List<Action>();
        static readonly List<Action<float>> fixedUpdates = new List<Action<float>>();
        static readonly List<Action> resets = new List<Action>();
        static float fixedAccumulator;
        internal static int fixedStepCount;
        const float maximumDeltaTime = 1f / 3f;

        public static void AddUpdate(Action tick) => updates.Add(tick);
        public static void AddFixedUpdate(Action<float> tick) => fixedUpdates.Add(tick);
        public static void AddReset(Action reset) => resets.Add(reset);

        // A prefab asset: never receives lifecycle messages, is not found by Find and is not part of any scene.
        // GameObjects parented under it become part of the asset. Instantiate it to get live copies.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            World.MarkAsset(go);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        public static void Run(float seconds, float dt)
        {
            for (float t = 0f; t < seconds - dt * 0.001f; t += dt) Step(dt);
        }

        public static void Step(float dt)
        {
            SceneManager.ProcessPending();
            Time.BeginFrame(dt);
            World.RunStarts();
            // Only the fixed-step accumulator is capped at a third of a second here, and
            // Time.deltaTime itself is not. Unity clamps Time.deltaTime to Time.maximumDeltaTime,
            // which is a third of a second by default. So Step(1f) here reports deltaTime 1 but
            // runs at most 16 fixed steps of 0.02 (0.333 / 0.02 = 16.67).
            fixedAccumulator = Math.Min(fixedAccumulator + Time.deltaTime, maximumDeltaTime);
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                fixedStepCount++;
                World.Dispatch("FixedUpdate");
                foreach (var f in fixedUpdates.ToArray()) Guard(() => f(Time.fixedDeltaTime));
                Coroutine.RunFixed();
                Time.inFixedStep = false;
            }
            World.RunStarts();
            World.Dispatch("Update");
            foreach (var u in updates.ToArray()) Guard(u);   // MEC, DOTween, ootii, LeanPool run as Update-phase behaviours
            World.RunInvokes();
            Coroutine.RunFrame();
            World.Dispatch("LateUpdate");
            Coroutine.RunEndOfFrame();
            World.ProcessDestroys();
            SceneManager.ProcessPending();
        }

        // Clears the whole world: every object, pending call and scene state; registered hooks stay.
        public static void Reset()
        {
            foreach (var go in World.objects.ToArray())
                if (!go.destroyed && go.tr.parentTr == null) Guard(() => World.DestroyNow(go));
            foreach (var so in World.scriptables.ToArray()) Guard(() => World.DestroyNow(so));
            World.Clear();
            Coroutine.Clear();
            fixedAccumulator = 0f; fixedStepCount = 0;
            Time.Reset();
            SceneManager.Reset();
            Application.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            foreach (var r in resets.ToArray()) Guard(r);
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        static float frameDelta;
        internal static bool inFixedStep;
        static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        internal static float levelLoadTime;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            // realtimeSinceStartup advances only by the dt passed to Step. In Unity it follows the
            // wall clock and keeps running while frames stall.
            unscaledDeltaTime = dt; unscaledTime += dt; realtimeSinceStartup += dt;
            frameDelta = dt * scale; time += frameDelta;
        }
        internal static void Reset()
        {
            frameDelta = 0; inFixedStep = false; scale = 1f; time = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = levelLoadTime = 0f;
            fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }
}

namespace UnityEngine.Internal
{
    public static class Messaging
    {
        // Calls `method` on every MonoBehaviour of go that declares it (with one parameter taking arg, or none), like Unity's messages.
        public static void SendMessageToBehaviours(GameObject go, string method, object arg) => Send(go, method, arg);

        internal static bool Send(GameObject go, string method, object arg)
        {
            if (!go) return false;
            bool received = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = arg == null ? null : LifeCycle.Find(c.GetType(), method, 1, arg.GetType());
                if (m != null) { received = true; LifeCycle.Invoke(c, m, new[] { arg }); continue; }
                m = LifeCycle.Find(c.GetType(), method, 0);
                if (m != null) { received = true; LifeCycle.Invoke(c, m, null); }
            }
            return received;
        }
    }
}

namespace UnityEngine
{
    internal static class LifeCycle
    {
        static readonly Dictionary<(Type, string, int, Type), MethodInfo> cache = new Dictionary<(Type, string, int, Type), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int argc, Type argType = null)
        {
            var key = (type, name, argc, argType);
            if (cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length != argc) continue;
                    if (argc == 1 && argType != null && !ps[0].ParameterType.IsAssignableFrom(argType)) continue;
                    found = m; break;
                }
            return cache[key] = found;
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); return null; }
        }

        internal static void Call(Object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null) return;
            var r = Invoke(target, m, null);
            if (r is IEnumerator e && target is MonoBehaviour mb && name == "Start") mb.StartCoroutine(e);
        }
    }

    // The world: all GameObjects, live behaviours, pending Start/Invoke/Destroy.
    internal static class World
    {
        internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; public bool dead; }

        internal static GameObject constructingOwner;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Component> startPending = new List<Component>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static int suspend;

        internal static Component Construct(Type type, GameObject owner)
        {
            var prev = constructingOwner;
            constructingOwner = owner;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.go = owner;
                return c;
            }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { constructingOwner = prev; }
        }

        // Brings a component's lifecycle state in line with its GameObject's activity and its enabled flag.
        internal static void Refresh(Component c)
        {
            if (suspend > 0 || c.go == null) return;
            var g = c.go;
            bool activeGo = !c.destroyed && !c.dying && !g.destroyed && !g.dying && !g.isAsset && g.activeInHierarchy;
            if (activeGo && !c.awoken) { c.awoken = true; LifeCycle.Call(c, "Awake"); }
            activeGo = activeGo && !c.dying && !g.dying && g.activeInHierarchy;
            bool should = activeGo && c.isEnabledSelf;
            if (should && !c.live)
            {
                c.live = true; live.Add(c);
                if (!c.started) startPending.Add(c);
                LifeCycle.Call(c, "OnEnable");
            }
            else if (!should && c.live)
            {
                c.live = false; live.Remove(c);
                LifeCycle.Call(c, "OnDisable");
            }
            if (!activeGo && c is MonoBehaviour mb) Coroutine.Stop(mb, _ => true);
        }

        internal static void RefreshTree(GameObject g)
        {
            if (suspend > 0) return;
            foreach (var c in g.components.ToArray()) if (c.go == g) Refresh(c);
            foreach (var child in g.tr.children.ToArray()) RefreshTree(child.go);
        }

        internal static void MarkAsset(GameObject g)
        {
            g.isAsset = true;
            RefreshTree(g);
            foreach (var child in g.tr.children.ToArray()) MarkAsset(child.go);
        }

        internal static void RunStarts()
        {
            while (startPending.Count > 0)
            {
                var batch = startPending.ToArray();
                startPending.Clear();
                foreach (var c in batch)
                    if (c.live && !c.started) { c.started = true; LifeCycle.Call(c, "Start"); }
            }
        }

        internal static void Dispatch(string message)
        {
            foreach (var c in live.ToArray())
                if (c.live && c.started) LifeCycle.Call(c, message);
        }

        internal static void CallOnLive(string message)
        {
            foreach (var c in live.ToArray()) if (c.live) LifeCycle.Call(c, message);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (LifeCycle.Find(owner.GetType(), method, 0) == null) { Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called."); return; }
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var i in invokes) if (i.owner == (object)owner && (method == null || i.method == method)) i.dead = true;
            invokes.RemoveAll(i => i.dead);
        }
        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead) continue;
                if (!i.owner) { i.dead = true; continue; }
                if (Time.time < i.at) continue;
                if (i.repeat >= 0f) i.at += Math.Max(i.repeat, 0f); else i.dead = true;
                LifeCycle.Call(i.owner, i.method);
            }
            invokes.RemoveAll(i => i.dead);
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));
        internal static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) if (d.obj) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject g: DestroyGameObject(g); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c:
                    if (c.dying) return;
                    c.dying = true;
                    Refresh(c);
                    if (c.awoken) LifeCycle.Call(c, "OnDestroy");
                    c.go.components.Remove(c);
                    Kill(c);
                    break;
                case ScriptableObject so:
                    if (so.destroyed) return;
                    LifeCycle.Call(so, "OnDisable");
                    LifeCycle.Call(so, "OnDestroy");
                    so.destroyed = true;
                    scriptables.Remove(so);
                    break;
                default: obj.destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject g)
        {
            if (g.dying || g.destroyed) return;
            var all = g.SelfAndDescendants(true).ToList();
            foreach (var x in all) x.dying = true;
            foreach (var x in all) foreach (var c in x.components.ToArray()) Refresh(c);
            foreach (var x in all) foreach (var c in x.components.ToArray()) if (c.awoken) LifeCycle.Call(c, "OnDestroy");
            g.tr.parentTr?.children.Remove(g.tr);
            g.tr.parentTr = null;
            foreach (var x in all)
            {
                foreach (var c in x.components) Kill(c);
                x.destroyed = true;
            }
            var set = new HashSet<GameObject>(all);
            objects.RemoveAll(set.Contains);
        }

        static void Kill(Component c)
        {
            if (c.live) { c.live = false; live.Remove(c); }
            c.destroyed = true;
            startPending.Remove(c);
            if (c is MonoBehaviour mb) { Coroutine.Stop(mb, _ => true); CancelInvokes(mb, null); }
        }

        internal static void Clear()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            foreach (var so in scriptables) so.destroyed = true;
            objects.Clear(); scriptables.Clear(); live.Clear(); startPending.Clear(); invokes.Clear(); destroyQueue.Clear();
            suspend = 0; constructingOwner = null;
        }
    }
}
