// Stand-in for Unity's Application, Debug, Screen, Cursor, QualitySettings and SystemInfo: plain state; logs go to Console.Out.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { WindowsPlayer = 2, OSXPlayer = 1, LinuxPlayer = 13, WindowsEditor = 7 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static string persistent, streaming;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused { get; set; } = true;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Fixed at WindowsPlayer on any OS, unlike Unity, which reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool isQuitRequested { get; private set; }
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath
        {
            get { var p = persistent ?? Path.Combine(Path.GetTempPath(), "GartaRel", "persistent"); Directory.CreateDirectory(p); return p; }
            set => persistent = value;
        }
        public static string streamingAssetsPath
        {
            get => streaming ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            set => streaming = value;
        }

        public static void Quit() => Quit(0);
        /// <summary>
        /// The exit code is ignored and the process keeps running. Only the flag is set and
        /// OnApplicationQuit is sent to live objects, once, whereas Unity closes the player.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (isQuitRequested) return;
            isQuitRequested = true;
            World.CallOnLive("OnApplicationQuit");
        }
        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);

        internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
        internal static void Reset() { isQuitRequested = false; logMessageReceived = null; Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow); }   // a new process: no log listeners
    }

    public interface ILogger { bool logEnabled { get; set; } }
    public sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(LogType type, object message, string stack = "")
        {
            var text = message?.ToString() ?? "Null";
            if (unityLogger.logEnabled)
                Console.Out.WriteLine(type switch { LogType.Log => "[Log] ", LogType.Warning => "[Warning] ", LogType.Exception => "[Exception] ", LogType.Assert => "[Assert] ", _ => "[Error] " } + text);
            Application.RaiseLog(text, stack, type);   // raised even when silenced, so hosts/tests can watch errors
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// These draw nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
        };
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        /// <summary>
        /// The refresh rate argument is ignored, and currentResolution always reports 60 Hz.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate) => SetResolution(width, height, mode);
        /// <summary>
        /// Applies at once, unlike Unity, which switches the resolution at the end of the current
        /// frame.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            Screen.width = width; Screen.height = height;
            fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
