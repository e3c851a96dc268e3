// Stand-in for UnityEngine.SceneManagement: scenes are registered by the host as builder actions; loading Single
// destroys every root not marked DontDestroyOnLoad, runs the builder (new objects belong to that scene), raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads queued by LoadScene and LoadSceneAsync wait in a list that PlayerLoop.Step drains at
    /// the start and end of each frame. Each load makes a new scene handle, unloads the other
    /// scenes in Single mode, runs the builder and raises sceneLoaded. A Scene value is only a
    /// handle looked up in SceneManager's list, so one kept after its unload reports invalid.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.SceneInfo Info => SceneManager.Info(handle);
        public string name => Info?.name;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info?.loaded ?? false;
        public bool IsValid() => Info != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return World.objects.Where(g => !g.destroyed && !g.isAsset && g.tr.parentTr == null && g.sceneHandle == h).ToArray();
        }
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo { public int handle, buildIndex; public string name; public bool loaded; }
        sealed class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        internal const int DontDestroyOnLoadHandle = -1;
        static readonly List<(string name, Action build)> registry = new List<(string, Action)>();
        static readonly List<SceneInfo> scenes = new List<SceneInfo>();
        static readonly List<Pending> pending = new List<Pending>();
        static int nextHandle, activeHandle, buildingHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        // Host side: a scene named `name` (build index = registration order) whose content `build` creates.
        public static void RegisterScene(string name, Action build)
        {
            registry.RemoveAll(r => r.name == name);
            registry.Add((name, build));
        }

        internal static SceneInfo Info(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return new SceneInfo { handle = handle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            return scenes.FirstOrDefault(s => s.handle == handle);
        }
        internal static int CurrentHandle => buildingHandle != 0 ? buildingHandle : EnsureActive();
        static int EnsureActive()
        {
            // With nothing loaded, the active scene is created on demand as "Main" with build
            // index -1. Unity instead starts with the first scene of the build settings already
            // loaded.
            if (activeHandle == 0) activeHandle = Add("Main", -1).handle;
            return activeHandle;
        }
        static SceneInfo Add(string name, int index)
        {
            var s = new SceneInfo { handle = ++nextHandle, name = name, buildIndex = index, loaded = true };
            scenes.Add(s);
            return s;
        }

        public static int sceneCount { get { EnsureActive(); return scenes.Count; } }
        public static Scene GetActiveScene() => new Scene(EnsureActive());
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.loaded && s.name == name)?.handle ?? 0);

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < registry.Count ? registry[buildIndex].name : null;

        // Like Unity, LoadScene completes on the next frame (processed at the frame boundary by PlayerLoop).
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode)?.op;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);

        static Pending Queue(string name, LoadSceneMode mode)
        {
            if (name == null || !registry.Any(r => r.name == name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings (SceneManager.RegisterScene).");
                return null;
            }
            var p = new Pending { name = name, mode = mode, op = new AsyncOperation() };
            pending.Add(p);
            return p;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            // Unloading here finishes before the call returns: roots are destroyed at once and the
            // operation is already done. Unity unloads a scene over later frames.
            Unload(Info(scene.handle));
            if (activeHandle == scene.handle) activeHandle = scenes.FirstOrDefault(s => s.loaded)?.handle ?? 0;
            op.Complete();
            return op;
        }

        static void Unload(SceneInfo s)
        {
            foreach (var root in new Scene(s.handle).GetRootGameObjects()) Object.DestroyImmediate(root);
            s.loaded = false;
            scenes.Remove(s);
            sceneUnloaded?.Invoke(new Scene(s.handle));
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                pending.RemoveAt(0);
                Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            int index = registry.FindIndex(r => r.name == name);
            var info = Add(name, index);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in scenes.ToArray()) if (s != info) Unload(s);
                activeHandle = info.handle;
                Time.levelLoadTime = Time.time;
            }
            int prevBuilding = buildingHandle;
            buildingHandle = info.handle;
            try { registry[index].build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { buildingHandle = prevBuilding; }
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList()) PlayerLoop.Guard(() => h(new Scene(info.handle), mode));
        }

        internal static void Reset()
        {
            scenes.Clear(); pending.Clear();
            activeHandle = buildingHandle = 0;
            sceneLoaded = null; sceneUnloaded = null;
        }
    }
}
