// Stand-in for UnityEngine (Unity engine): Screen, Input, Touch, TouchPhase, Gyroscope, SystemInfo, KeyCode and the device enums. Not the engine; only what the project's scripts call. Values are set by EngineHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        internal Gyroscope() { }
        /// <summary>
        /// Setting enabled only stores the flag in this stub, and the readings below change only
        /// when set internally, unlike Unity, where enabling the gyroscope starts the device
        /// sensor.
        /// </summary>
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
        public Vector3 gravity { get; internal set; }
        public Vector3 userAcceleration { get; internal set; }
        public Vector3 rotationRate { get; internal set; }
        public Vector3 rotationRateUnbiased { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height start at 1024 by 768 and change only when set internally, unlike Unity,
        /// which reports the real screen or window size.
        /// </summary>
        internal static int s_Width = 1024, s_Height = 768;
        static ScreenOrientation s_Setting = ScreenOrientation.AutoRotation;
        static ScreenOrientation s_Current = ScreenOrientation.LandscapeLeft;
        public static int width => s_Width;
        public static int height => s_Height;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        // A concrete orientation stays; under AutoRotation it follows the device among the allowed ones.
        public static ScreenOrientation orientation
        {
            get
            {
                if (s_Setting != ScreenOrientation.AutoRotation && s_Setting != ScreenOrientation.Unknown) return s_Setting;
                switch (Input.deviceOrientation)
                {
                    case DeviceOrientation.Portrait: if (autorotateToPortrait) s_Current = ScreenOrientation.Portrait; break;
                    case DeviceOrientation.PortraitUpsideDown: if (autorotateToPortraitUpsideDown) s_Current = ScreenOrientation.PortraitUpsideDown; break;
                    case DeviceOrientation.LandscapeLeft: if (autorotateToLandscapeLeft) s_Current = ScreenOrientation.LandscapeLeft; break;
                    case DeviceOrientation.LandscapeRight: if (autorotateToLandscapeRight) s_Current = ScreenOrientation.LandscapeRight; break;
                }
                return s_Current;
            }
            set
            {
                s_Setting = value;
                if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown) s_Current = value;
            }
        }

        internal static void ResetInternal()
        {
            s_Width = 1024; s_Height = 768;
            s_Setting = ScreenOrientation.AutoRotation; s_Current = ScreenOrientation.LandscapeLeft;
            fullScreen = true;
            sleepTimeout = SleepTimeout.SystemSetting;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }

    public static class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_DownPending = new HashSet<KeyCode>(), s_UpPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        internal static readonly Gyroscope s_Gyro = new Gyroscope();

        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool multiTouchEnabled { get; set; } = true;
        public static DeviceOrientation deviceOrientation => EngineHost.deviceOrientation;
        /// <summary>
        /// Stays zero unless set internally, unlike Unity, which reads it from the device
        /// accelerometer.
        /// </summary>
        public static Vector3 acceleration { get; internal set; }
        public static Gyroscope gyro => s_Gyro;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        internal static void SetKeyInternal(KeyCode key, bool held)
        {
            if (held) { if (s_Held.Add(key)) s_DownPending.Add(key); }
            else if (s_Held.Remove(key)) s_UpPending.Add(key);
        }
        internal static void BeginFrameInternal()
        {
            s_Down.Clear(); s_Up.Clear();
            s_Down.UnionWith(s_DownPending); s_Up.UnionWith(s_UpPending);
            s_DownPending.Clear(); s_UpPending.Clear();
        }
        internal static void EndFrameInternal() { s_Down.Clear(); s_Up.Clear(); }
        internal static void ResetInternal()
        {
            s_Touches = new Touch[0];
            s_Held.Clear(); s_DownPending.Clear(); s_UpPending.Clear(); s_Down.Clear(); s_Up.Clear();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            multiTouchEnabled = true;
            s_Gyro.enabled = false;
            s_Gyro.attitude = Quaternion.identity;
            s_Gyro.gravity = s_Gyro.userAcceleration = s_Gyro.rotationRate = s_Gyro.rotationRateUnbiased = Vector3.zero;
        }
    }

    // Read from this machine, except supportsGyroscope (host-set).
    public static class SystemInfo
    {
        static string s_Id;
        public static bool supportsGyroscope => EngineHost.supportsGyroscope;
        /// <summary>
        /// Accelerometer, location and vibration support are fixed at false in this stub, unlike
        /// Unity, which reports what the device has.
        /// </summary>
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;
        /// <summary>
        /// Always Desktop in this stub, unlike Unity, which reports the type of the device it runs
        /// on.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Taken from the memory the .NET garbage collector may use, in megabytes, which can be
        /// lower than the installed memory that Unity reports, for example under a container memory
        /// limit.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceModel
        {
            get
            {
                try { var p = "/sys/class/dmi/id/product_name"; if (File.Exists(p)) { var s = File.ReadAllText(p).Trim(); if (s.Length > 0) return s; } } catch (Exception) { }
                return "PC";
            }
        }
        public static string processorType
        {
            get
            {
                try
                {
                    if (File.Exists("/proc/cpuinfo"))
                        foreach (var line in File.ReadLines("/proc/cpuinfo"))
                            if (line.StartsWith("model name")) return line.Substring(line.IndexOf(':') + 1).Trim();
                }
                catch (Exception) { }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string seed = Environment.MachineName;
                try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim() + seed; } catch (Exception) { }
                using (var sha = System.Security.Cryptography.SHA1.Create())
                    s_Id = Convert.ToHexString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
                return s_Id;
            }
        }
    }
}
