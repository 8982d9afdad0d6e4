// Stand-in for UnityEngine's Time, Debug, Application, PlayerPrefs, Screen, SystemInfo and Input: headless, for running the
// game's scripts on .NET. Values a device would supply (platform, screen size, touches, buttons) are set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime, _unscaled;
        internal static bool inFixed;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedTime { get { return time; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get { return _unscaled; } }
        public static float smoothDeltaTime { get { return _deltaTime; } }
        public static float fixedDeltaTime { get; set; }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float timeScale { get; set; }
        public static float maximumDeltaTime { get; set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = 0f; unscaledTime = 0f; _deltaTime = 0f; _unscaled = 0f; frameCount = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; maximumDeltaTime = 0.3333333f; inFixed = false;
        }
        internal static void Advance(float frame)
        {
            frameCount++;
            _unscaled = frame;
            unscaledTime += frame;
            _deltaTime = frame * timeScale;
            time += _deltaTime;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            Engine.Logs.Add(line);
            if (Engine.Echo) Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        public static void Break() { Write("", "Debug.Break"); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        static string _root;
        /// <summary>Stand-in only: the folder under which persistentDataPath and temporaryCachePath lie (the host may set it).</summary>
        public static string DataRoot
        {
            get { return _root; }
            set { _root = value; }
        }
        /// <summary>Stand-in only: every URL the game asked to open.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static RuntimePlatform platform { get; set; }
        public static string version { get; set; }
        public static string bundleIdentifier { get; set; }
        public static string identifier { get { return bundleIdentifier; } }
        public static string productName { get; set; }
        public static string companyName { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.WebGLPlayer; } }
        public static bool quitRequested { get; private set; }
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return Folder("data"); } }
        /// <summary>The streaming assets folder; the host may point it elsewhere.</summary>
        public static string streamingAssetsPath { get; set; }

        static string Folder(string name)
        {
            string path = Path.Combine(_root, name);
            Directory.CreateDirectory(path);
            return path;
        }
        internal static void Reset()
        {
            _root = Path.Combine(Path.GetTempPath(), "PocketArcade");
            streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            OpenedURLs.Clear();
            platform = RuntimePlatform.Android;
            version = "1.0.0";
            bundleIdentifier = "com.lanretor.pocketarcade";
            productName = "Pocket Arcade";
            companyName = "Lanretor";
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            quitRequested = false;
        }
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { _values[key] = value; }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static void SetString(string key, string value) { _values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); }
        public static void DeleteAll() { _values.Clear(); }
        public static void Save() { }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        internal static void Reset() { width = 1080; height = 1920; dpi = 440f; orientation = ScreenOrientation.Portrait; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "stand-in-device-0001";
        public static string deviceModel { get; set; } = "Stand-in Phone";
        public static string deviceName { get; set; } = "Stand-in";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get; set; } = "Android OS 14 / API-34";
        public static int systemMemorySize { get; set; } = 4096;
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>();
        static readonly HashSet<string> _wasHeld = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static Vector3 _mouse, _lastMouse;

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get { return _mouse; } }
        public static bool anyKey { get { return _held.Count > 0; } }
        public static bool anyKeyDown { get { return _held.Any(k => !_wasHeld.Contains(k)); } }

        /// <summary>Stand-in only: the touches of the coming frames.</summary>
        public static void SetTouches(params Touch[] value) { touches = value ?? new Touch[0]; }
        /// <summary>Stand-in only: moves the mouse.</summary>
        public static void SetMousePosition(Vector3 position) { _mouse = position; }
        /// <summary>Stand-in only: holds or releases a virtual button ("Fire1"), a key ("Escape") or a mouse button ("Mouse0").</summary>
        public static void SetButton(string name, bool held) { if (held) _held.Add(name); else _held.Remove(name); }
        public static void SetKey(KeyCode key, bool held) { SetButton(key.ToString(), held); }
        public static void SetMouseButton(int button, bool held) { SetButton("Mouse" + button, held); }
        /// <summary>Stand-in only: the value of an axis.</summary>
        public static void SetAxis(string name, float value) { _axes[name] = value; }

        internal static void Reset()
        {
            _held.Clear(); _wasHeld.Clear(); _axes.Clear(); touches = new Touch[0];
            _mouse = Vector3.zero; _lastMouse = Vector3.zero;
        }
        internal static void BeginFrame() { }
        internal static void EndFrame()
        {
            _wasHeld.Clear();
            foreach (string k in _held) _wasHeld.Add(k);
            _lastMouse = _mouse;
        }

        static bool Held(string name, HashSet<string> set) { return set.Contains(name) || name == "Fire1" && set.Contains("Mouse0"); }
        public static bool GetButton(string name) { return Held(name, _held); }
        public static bool GetButtonDown(string name) { return Held(name, _held) && !Held(name, _wasHeld); }
        public static bool GetButtonUp(string name) { return !Held(name, _held) && Held(name, _wasHeld); }
        public static bool GetKey(KeyCode key) { return GetButton(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
        public static bool GetKeyUp(KeyCode key) { return GetButtonUp(key.ToString()); }
        public static bool GetKey(string name) { return GetButton(name); }
        public static bool GetKeyDown(string name) { return GetButtonDown(name); }
        public static bool GetMouseButton(int button) { return GetButton("Mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return GetButtonDown("Mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return GetButtonUp("Mouse" + button); }
        public static float GetAxis(string name) { return GetAxisRaw(name); }
        public static float GetAxisRaw(string name)
        {
            if (_axes.TryGetValue(name, out float v)) return v;
            if (name == "Mouse X") return _mouse.x - _lastMouse.x;
            if (name == "Mouse Y") return _mouse.y - _lastMouse.y;
            return 0f;
        }
    }
}
