// Stand-in for UnityEngine (Unity engine): Time, Application, PlayerPrefs, Debug, LogType, QualitySettings, Resources and their enums. Not the engine; only what the project's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24,
        Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31,
        Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    // Game time follows the host's frames (sum of the deltas), so runs are deterministic.
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime;
        internal static float s_DeltaTime;
        internal static bool s_InFixed;
        public static float time => (float)s_Time;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Unlike Unity, where this follows the wall clock, here it is the sum of the unscaled
        /// deltas passed to AdvanceInternal.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float timeScale { get; set; } = 1f;

        internal static void AdvanceInternal(float dt)
        {
            s_Unscaled += dt;
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
            frameCount++;
        }
        internal static void ResetInternal()
        {
            s_Time = s_Unscaled = s_FixedTime = 0;
            s_DeltaTime = 0f;
            s_InFixed = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        internal static int s_LoadedLevel;
        public static int loadedLevel => s_LoadedLevel;
        public static int levelCount => EngineHost.levelCount;
        public static bool isPlaying => true;   // no edit mode here
        public static void LoadLevel(int index) => CoreLoop.LoadLevel(index, null);
        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            CoreLoop.LoadLevel(index, op);
            return op;
        }

        public static NetworkReachability internetReachability => EngineHost.internetReachability;
        public static string persistentDataPath => EngineHost.EnsureDir(EngineHost.persistentDataPath);
        public static string temporaryCachePath => EngineHost.EnsureDir(EngineHost.temporaryCachePath);
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        // The one language of the game's Localization.txt.
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// Unlike Unity, which opens the URL in the system browser, this only stores it in
        /// EngineHost.lastOpenedURL.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.lastOpenedURL = url; }
        /// <summary>
        /// Unlike a Unity player, this does not end the process; after the quit message and the
        /// save it only sets EngineHost.quitRequested.
        /// </summary>
        public static void Quit()
        {
            CoreLoop.SendToAllLive("OnApplicationQuit", null);
            PlayerPrefs.Save();
            EngineHost.quitRequested = true;
        }
    }

    // Kept in a file under persistentDataPath; loaded lazily, written by Save (and on Quit).
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> s_Prefs;   // key -> [kind, value]; kind: i, f, s
        static readonly object s_Lock = new object();
        internal static string FilePath => Path.Combine(EngineHost.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (s_Prefs != null) return s_Prefs;
                s_Prefs = new Dictionary<string, string[]>();
                try
                {
                    if (File.Exists(FilePath))
                        s_Prefs = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) ?? s_Prefs;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return s_Prefs;
            }
        }

        static void Set(string key, string kind, string value) { lock (s_Lock) Prefs[key] = new[] { kind, value }; }
        static string Get(string key, string kind) { lock (s_Lock) return Prefs.TryGetValue(key, out var e) && e.Length == 2 && e[0] == kind ? e[1] : null; }

        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s", value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { var v = Get(key, "i"); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, "f"); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "s") ?? defaultValue;
        public static bool HasKey(string key) { lock (s_Lock) return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) Prefs.Remove(key); }
        public static void Save()
        {
            lock (s_Lock)
            {
                EngineHost.EnsureDir(EngineHost.persistentDataPath);
                File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Prefs));
            }
        }

        internal static void Unload() { lock (s_Lock) s_Prefs = null; }
        internal static void ResetInternal()
        {
            lock (s_Lock)
            {
                s_Prefs = new Dictionary<string, string[]>();
                try { if (File.Exists(FilePath)) File.Delete(FilePath); } catch (IOException) { }
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.AddLog(LogType.Log, Str(message), null);
        public static void LogWarning(object message) => EngineHost.AddLog(LogType.Warning, Str(message), null);
        public static void LogError(object message) => EngineHost.AddLog(LogType.Error, Str(message), null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) =>
            EngineHost.AddLog(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        static string Str(object m) => m == null ? "Null" : m.ToString();
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Unity takes these names from the project's quality settings; this stub always has this
        /// fixed list of six.
        /// </summary>
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        internal const int DefaultLevel = 3;
        static int s_Level = DefaultLevel;
        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = Math.Max(0, Math.Min(s_Names.Length - 1, index));
        internal static void ResetInternal() => s_Level = DefaultLevel;
    }

    public static class Resources
    {
        /// <summary>
        /// Unlike Unity, which unloads unused assets in the background, this unloads nothing and
        /// returns an operation that is already complete.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
