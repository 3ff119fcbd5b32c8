// Stand-in for UnityEngine.Application, Debug, StackTraceUtility, Screen, SystemInfo and PlayerPrefs (engine not available).
// The platform is a desktop player (not Android/iOS); logs go to standard output and Application.logMessageReceived;
// PlayerPrefs live in a JSON file (env UNITY_PLAYERPREFS, default ./playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    [Flags] public enum UserAuthorization { WebCam = 1, Microphone = 2 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Always LinuxPlayer whatever the host system, unlike Unity, which reports the platform
        /// the player really runs on; isEditor and isMobilePlatform below are likewise fixed to
        /// false.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string version { get; set; } = Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0";
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string bundleIdentifier { get { return identifier; } }
        public static string identifier { get; set; } = "com.example.game";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// These are fixed answers: reachability is always the local network and the language is
        /// always English, unlike Unity, which reads the device's connection state and the system
        /// language.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        private static string Folder(string env, string sub)
        {
            string p = Environment.GetEnvironmentVariable(env);
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetFullPath("data"), sub);
            Directory.CreateDirectory(p);
            return p.Replace('\\', '/');
        }
        public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
        public static string temporaryCachePath { get { return Folder("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }
        public static string dataPath { get { return Folder("UNITY_DATA_PATH", "app"); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>
        /// Only logs the address, unlike Unity, which opens it with the system's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { PlayerLoopDriver.Quit(); }
        public static bool HasUserAuthorization(UserAuthorization mode) { return false; }
        /// <summary>Nobody is there to grant it: the request finishes at once, not granted.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        /// <summary>
        /// Both events are raised at once on whichever thread logged, threaded handlers first,
        /// unlike Unity, where logMessageReceived is raised only on the main thread.
        /// </summary>
        internal static void Log(string condition, string stackTrace, LogType type)
        {
            LogCallback threaded = logMessageReceivedThreaded, main = logMessageReceived;
            if (threaded != null) threaded(condition, stackTrace, type);
            if (main != null) main(condition, stackTrace, type);
        }
    }

    public static partial class Debug
    {
        private static readonly object s_Lock = new object();
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        private static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            string trace = type == LogType.Log ? "" : Environment.StackTrace;
            lock (s_Lock) Console.WriteLine("[" + type + "] " + text);
            Application.Log(text, trace, type);
        }
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args), context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args), context); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            string text = exception.GetType().Name + ": " + exception.Message;
            lock (s_Lock) Console.WriteLine("[Exception] " + exception);
            Application.Log(text, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void LogAssertion(object message) { Write(LogType.Assert, message, null); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args), null); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public static partial class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
        public static string ExtractStringFromException(object exception) { return exception == null ? "" : exception.ToString(); }
    }

    public static partial class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public sealed partial class Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    /// <summary>A fixed 1280x720 landscape window.</summary>
    public static partial class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Takes effect at once, unlike Unity, where a new size applies only after the current
        /// frame has finished; currentResolution then also reports this window size at 60 Hz rather
        /// than the desktop's.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static partial class SystemInfo
    {
        private static string s_DeviceId;
        public const string unsupportedIdentifier = "n/a";
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string processorType { get { return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 0; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return false; } }
        /// <summary>A per-install identifier, kept in PlayerPrefs so it stays the same between runs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unity derives this value from the hardware, but here a fresh GUID is made on
                // first use and saved under a reserved PlayerPrefs key. So PlayerPrefs.DeleteAll
                // followed by a save, or removing the prefs file, gives a new identifier on the
                // next run, while the cached field keeps the old one for the rest of the current
                // run.
                if (s_DeviceId != null) return s_DeviceId;
                s_DeviceId = PlayerPrefs.GetString("__deviceUniqueIdentifier", "");
                if (s_DeviceId.Length == 0)
                {
                    s_DeviceId = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString("__deviceUniqueIdentifier", s_DeviceId);
                    PlayerPrefs.Save();
                }
                return s_DeviceId;
            }
        }
    }

    public partial class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    /// <summary>Keys with int, float or string values, read from the file at first use and written by Save (and at exit).</summary>
    public static partial class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;
        private static readonly object s_Lock = new object();

        private static string FilePath
        {
            get { string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"); return string.IsNullOrEmpty(p) ? "playerprefs.json" : p; }
        }
        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    try { s_Values = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? s_Values; }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
                }
                AppDomain.CurrentDomain.ProcessExit += (s, a) => Save();
                return s_Values;
            }
        }
        private static void Set(string key, object value) { lock (s_Lock) Values[key] = value; }
        private static object Get(string key) { lock (s_Lock) { object v; return Values.TryGetValue(key, out v) ? v : null; } }

        public static void SetInt(string key, int value) { Set(key, (long)value); }
        public static void SetFloat(string key, float value) { Set(key, (double)value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is long ? (int)(long)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v = Get(key); return v is double ? (float)(double)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key) as string ?? defaultValue; }
        public static bool HasKey(string key) { return Get(key) != null; }
        public static void DeleteKey(string key) { lock (s_Lock) Values.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) Values.Clear(); }
        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null) return;
                try
                {
                    string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                    Directory.CreateDirectory(dir);
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
                }
                catch (Exception e) { Console.WriteLine("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
            }
        }
    }
}
