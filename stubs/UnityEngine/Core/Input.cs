// Stand-in for UnityEngine.Input, Touch, KeyCode, LocationService, Microphone, Handheld, Ping (engine and device not
// available). Plain: no keys, no buttons; the touches are those put on the screen (Touches, none unless a host or test
// puts some there); location is disabled; no microphones; a Ping never answers.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305, Mouse0 = 323, Mouse1, Mouse2
    }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public partial struct LocationInfo
    {
        public float latitude { get { return 0f; } }
        public float longitude { get { return 0f; } }
        public float altitude { get { return 0f; } }
        public float horizontalAccuracy { get { return 0f; } }
        public float verticalAccuracy { get { return 0f; } }
        public double timestamp { get { return 0d; } }
    }

    public partial class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return new LocationInfo(); } }
        /// <summary>The device has no location service: starting fails.</summary>
        public void Start() { status = LocationServiceStatus.Failed; }
        public void Start(float desiredAccuracyInMeters) { Start(); }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public enum IMECompositionMode { Auto, On, Off }

    public static partial class Input
    {
        private static readonly LocationService s_Location = new LocationService();
        public static LocationService location { get { return s_Location; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool mousePresent { get { return false; } }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static string inputString { get { return ""; } }
        /// <summary>The fingers on the screen this frame, as the device's screen reports them.</summary>
        public static Touch[] Touches = new Touch[0];
        public static int touchCount { get { return Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])Touches.Clone(); } }
        /// <summary>
        /// This stays false even while Touches holds touches. Unity reports whether the device
        /// supports touch input.
        /// </summary>
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString { get { return ""; } }
        public static Vector2 compositionCursorPos { get; set; }
        public static Touch GetTouch(int index) { if (index < 0 || index >= Touches.Length) throw new ArgumentException("Index out of bounds."); return Touches[index]; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static void ResetInputAxes() { }
    }

    public static partial class Microphone
    {
        public static string[] devices { get { return new string[0]; } }
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) { return null; }
        public static void End(string deviceName) { }
        public static bool IsRecording(string deviceName) { return false; }
        public static int GetPosition(string deviceName) { return 0; }
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = maxFreq = 0; }
    }

    public static partial class Handheld
    {
        /// <summary>
        /// This does nothing here, whereas on a handheld device Unity's Vibrate makes the device
        /// vibrate.
        /// </summary>
        public static void Vibrate() { }
        public static bool use32BitDisplayBuffer { get; set; }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    /// <summary>ICMP is not sent from here: a Ping stays not done (time -1).</summary>
    public sealed partial class Ping
    {
        public Ping(string address) { ip = address; }
        public string ip { get; private set; }
        public bool isDone { get { return false; } }
        public int time { get { return -1; } }
        public void DestroyPing() { }
    }
}
