// Stand-in for UnityEngine's Time, Debug, Application, Screen, SystemInfo and Input: headless, for running the
// game's scripts on .NET. Values a device would supply (platform, screen size, touches, buttons) are set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime;
        internal static bool inFixed;
        public static float time { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float fixedDeltaTime { get; set; }
        public static float timeScale { get; set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = 0f; _deltaTime = 0f; frameCount = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; inFixed = false;
        }
        internal static void Advance(float frame)
        {
            frameCount++;
            _deltaTime = frame * timeScale;
            time += _deltaTime;
        }
    }

    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            Engine.Logs.Add(line);
            if (Engine.Echo) Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        /// <summary>
        /// This only logs a line; in Unity, Break pauses the Editor.
        /// </summary>
        public static void Break() { Write("", "Debug.Break"); }
        /// <summary>
        /// This draws nothing; in Unity, DrawRay draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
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
        public static SystemLanguage systemLanguage { get; set; }
        public static int targetFrameRate { get; set; }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.WebGLPlayer; } }
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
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
            systemLanguage = SystemLanguage.English;
        }
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These can be set here; in Unity they are read-only and change through
        /// Screen.SetResolution.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
        internal static void Reset() { width = 1080; height = 1920; }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "stand-in-device-0001";
        public static string deviceModel { get; set; } = "Stand-in Phone";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get; set; } = "Android OS 14 / API-34";
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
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

        /// <summary>
        /// Touches stay as the host set them until it sets new ones, and their phases never
        /// advance. In Unity, a held touch turns from Began to Moved or Stationary over the frames.
        /// </summary>
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return _mouse; } }

        /// <summary>Stand-in only: the touches of the coming frames.</summary>
        public static void SetTouches(params Touch[] value) { touches = value ?? new Touch[0]; }
        /// <summary>Stand-in only: moves the mouse.</summary>
        public static void SetMousePosition(Vector3 position) { _mouse = position; }
        /// <summary>Stand-in only: holds or releases a virtual button ("Fire1"), a key ("Escape") or a mouse button ("Mouse0").</summary>
        public static void SetButton(string name, bool held) { if (held) _held.Add(name); else _held.Remove(name); }
        public static void SetKey(KeyCode key, bool held) { SetButton(key.ToString(), held); }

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

        /// <summary>
        /// Fire1 here counts only Mouse0; Unity's default Input Manager maps it to left Ctrl as
        /// well.
        /// </summary>
        static bool Held(string name, HashSet<string> set) { return set.Contains(name) || name == "Fire1" && set.Contains("Mouse0"); }
        public static bool GetButton(string name) { return Held(name, _held); }
        public static bool GetButtonDown(string name) { return Held(name, _held) && !Held(name, _wasHeld); }
        public static bool GetButtonUp(string name) { return !Held(name, _held) && Held(name, _wasHeld); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
        public static float GetAxisRaw(string name)
        {
            if (_axes.TryGetValue(name, out float v)) return v;
            if (name == "Mouse X") return _mouse.x - _lastMouse.x;
            if (name == "Mouse Y") return _mouse.y - _lastMouse.y;
            // An axis not named above gives 0 here; Unity throws an ArgumentException for an axis
            // that is not set up.
            return 0f;
        }
    }
}
