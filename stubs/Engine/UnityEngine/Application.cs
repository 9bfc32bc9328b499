// Stand-in for the Unity engine: Application, Debug (console), Screen, Cursor, SystemInfo, QualitySettings, Gizmos (inert).
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13, WebGLPlayer = 17 }
    public enum CursorLockMode { None, Locked, Confined }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event Action quitting;
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The version is always 1.0 here, while Unity returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version => "1.0";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "SpaceCraft");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void Quit() => EngineLoop.QuitRequested = true;
        /// <summary>
        /// This only prints the address to the console, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        internal static void FireQuitting() => quitting?.Invoke();
        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
        internal static void ResetState() { targetFrameRate = -1; Cursor.visible = true; Cursor.lockState = CursorLockMode.None; }
    }

    public class Logger
    {
        public LogType filterLogType { get; set; } = LogType.Log;
        internal bool Allowed(LogType t) => (t == LogType.Exception || (filterLogType != LogType.Exception && t <= filterLogType));
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        static void Write(LogType type, object message, string stack = "")
        {
            if (!unityLogger.Allowed(type)) return;
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            Application.Log(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        internal static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception, exception.StackTrace);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This always returns 3 in this stub, while Unity returns the active quality level index.
        /// </summary>
        public static int GetQualityLevel() => 3;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
