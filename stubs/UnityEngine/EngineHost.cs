// Stand-in for UnityEngine (Unity engine): EngineHost, the host API (not part of the engine) that tests and the example use
// to build scenes, drive frames, set devices and read the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public class LogEntry
        {
            public LogType type;
            public string message;
            public string stackTrace;
            public override string ToString() => type + ": " + message;
        }

        static readonly object s_LogLock = new object();
        public static List<LogEntry> Log { get; } = new List<LogEntry>();
        public static IEnumerable<string> Errors
        {
            get
            {
                lock (s_LogLock)
                    return Log.Where(e => e.type == LogType.Error || e.type == LogType.Exception || e.type == LogType.Assert)
                              .Select(e => e.stackTrace == null ? e.message : e.message + "\n" + e.stackTrace).ToList();
            }
        }
        /// <summary>Print log entries to the console as they come (default true).</summary>
        public static bool echoLog { get; set; } = true;

        internal static void AddLog(LogType type, string message, string stackTrace)
        {
            lock (s_LogLock) Log.Add(new LogEntry { type = type, message = message, stackTrace = stackTrace });
            if (!echoLog) return;
            var text = type == LogType.Log ? message : "[" + type + "] " + message;
            if (stackTrace != null) text += "\n" + stackTrace;
            Console.WriteLine(text);
        }

        // ---------------- frames ----------------
        public static void RunFrame(float deltaTime = 1f / 60f) => CoreLoop.RunFrame(deltaTime);
        public static void RunFrames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) RunFrame(deltaTime); }
        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
        {
            int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            RunFrames(Math.Max(n, 0), deltaTime);
        }

        public static void Reset()
        {
            CoreLoop.Reset();
            Time.ResetInternal();
            Input.ResetInternal();
            Screen.ResetInternal();
            QualitySettings.ResetInternal();
            Application.s_LoadedLevel = 0;
            Application.runInBackground = false;
            Application.targetFrameRate = -1;
            s_Levels.Clear();
            levelCount = 1;
            deviceOrientation = DeviceOrientation.Unknown;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            supportsGyroscope = false;
            lastOpenedURL = null;
            quitRequested = false;
            PlayerPrefs.ResetInternal();
            ResetGuiInternal();
            lock (s_LogLock) Log.Clear();
        }

        // A prefab asset: active itself but outside the scene; no messages, no frames. Children parented under it belong to it.
        public static GameObject CreatePrefab(string name) => new GameObject(name, true, false);

        // ---------------- levels ----------------
        internal static readonly Dictionary<int, Action> s_Levels = new Dictionary<int, Action>();
        public static int levelCount { get; set; } = 1;
        public static void RegisterLevel(int index, Action build)
        {
            s_Levels[index] = build;
            if (index >= levelCount) levelCount = index + 1;
        }

        // ---------------- application / devices ----------------
        public static string lastOpenedURL { get; set; }
        public static bool quitRequested { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Unknown;
        public static bool supportsGyroscope { get; set; }
        // Certificates the device trusts besides the system's (a host installs its stand-in server's here); kept across Reset.
        public static X509Certificate2Collection trustedCertificates { get; } = new X509Certificate2Collection();

        public static void SetScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }
        public static void SetGyro(Quaternion attitude, Vector3 gravity, Vector3 userAcceleration)
        {
            Input.s_Gyro.attitude = attitude;
            Input.s_Gyro.gravity = gravity;
            Input.s_Gyro.userAcceleration = userAcceleration;
        }
        public static void SetTouches(params Touch[] touches) { Input.s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
        public static void SetKey(KeyCode key, bool held) => Input.SetKeyInternal(key, held);
        public static void SetMouse(Vector3 position) => Input.mousePosition = position;
        public static void SetMouseButton(int button, bool held) => Input.SetKeyInternal(KeyCode.Mouse0 + button, held);
        /// <summary>Sends OnApplicationPause(paused) to the live behaviours, as the engine does when the app goes to/comes from background.</summary>
        public static void SendApplicationPause(bool paused) => CoreLoop.SendToAllLive("OnApplicationPause", paused);

        static string s_PersistentDataPath, s_TemporaryCachePath;
        public static string persistentDataPath
        {
            // Defaults to the UNITY_STANDIN_DATA variable or a folder under the system temp
            // directory, unlike Unity's per-company, per-product path; the first value read is
            // kept until it is set.
            get => s_PersistentDataPath ??= Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA") is string env && env.Length > 0
                ? env : Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
            set { s_PersistentDataPath = value; PlayerPrefs.Unload(); }
        }
        public static string temporaryCachePath
        {
            // Likewise a fixed folder under the system temp directory rather than Unity's
            // per-product cache path.
            get => s_TemporaryCachePath ??= Path.Combine(Path.GetTempPath(), "unity-standin", "cache");
            set => s_TemporaryCachePath = value;
        }
        internal static string EnsureDir(string path) { Directory.CreateDirectory(path); return path; }
    }
}
