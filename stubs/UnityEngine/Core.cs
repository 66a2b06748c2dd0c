// Stand-in for Unity's Time, Debug (to stdout), Application (paths as settings), Screen, SystemInfo,
// PlayerPrefs and Input (touches, mouse, keys and gyro that the host sets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This stub returns the same value as deltaTime, whereas Unity smooths it over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This stub only advances it by the step the host passes to Advance, whereas Unity reads
        /// the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - sLevelLoadTime; } }
        static float sLevelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
        internal static void LevelLoaded() { sLevelLoadTime = time; }
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = sLevelLoadTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Stand-in only: every line logged, for hosts and tests to read.</summary>
        public static readonly List<string> Lines = new List<string>();
        /// <summary>
        /// Always true in this stub, whereas Unity returns false in non-development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(string kind, object message)
        {
            string text = (kind.Length > 0 ? kind + ": " : "") + (message ?? "Null");
            lock (Lines)
            {
                Lines.Add(text);
                if (Lines.Count > 5000) Lines.RemoveRange(0, 1000);
            }
            if (Echo) Console.WriteLine(text);
        }

        /// <summary>Stand-in only: whether the log goes to stdout (on unless a host turns it off).</summary>
        public static bool Echo = Environment.GetEnvironmentVariable("UNITY_LOG_QUIET") == null;

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored in this stub, whereas Unity uses it to highlight that
        /// object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void LogException(Exception e)
        {
            lock (Player.Exceptions) Player.Exceptions.Add(e);
            Write("Exception", e);
        }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message); }
        /// <summary>
        /// DrawLine and DrawRay draw nothing in this stub, whereas Unity draws them in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d) { }
        /// <summary>
        /// This stub does nothing, whereas Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, Japanese = 22, Portuguese = 28, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string sDataPath, sPersistentPath;

        /// <summary>The repository's Assets folder: setting UNITY_DATA_PATH, else found above the program.</summary>
        public static string dataPath
        {
            get
            {
                if (sDataPath == null)
                {
                    sDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                    if (string.IsNullOrEmpty(sDataPath))
                    {
                        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                            if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                            { sDataPath = Path.Combine(d.FullName, "Assets"); break; }
                        if (sDataPath == null) sDataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                    }
                }
                return sDataPath;
            }
        }

        /// <summary>A writable folder: setting UNITY_PERSISTENT_DATA_PATH, else a folder in the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (sPersistentPath == null)
                {
                    sPersistentPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(sPersistentPath))
                        sPersistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pottery-game");
                    Directory.CreateDirectory(sPersistentPath);
                }
                return sPersistentPath;
            }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        /// <summary>
        /// This stub returns fixed values here and below for platform, isEditor, isMobilePlatform,
        /// isPlaying, isFocused and internetReachability, whereas Unity reports the real device and
        /// app state.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// This stub returns fixed strings for version, identifier, productName and unityVersion,
        /// whereas Unity takes them from the project and engine.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "game"; } }
        public static string productName { get { return "game"; } }
        public static string unityVersion { get { return "2017.4"; } }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void Quit()
        {
            if (Player.HasQuit) return;
            Debug.Log("[stand-in] Application.Quit");
            World.SendToAll("OnApplicationQuit");
            Player.HasQuit = true;
        }

        public static void OpenURL(string url) { Debug.Log("[stand-in] OpenURL " + url); OpenedUrls.Add(url); }
        /// <summary>Stand-in only: the URLs the game opened.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420;
        /// <summary>
        /// Always the full screen in this stub, whereas Unity excludes areas such as notches.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        /// <summary>
        /// The fullscreen argument is ignored in this stub, whereas Unity also applies it.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
        internal static void Reset() { width = 1080; height = 1920; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        /// <summary>
        /// These device values are fixed strings and numbers in this stub, whereas Unity reads them
        /// from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "stand-in-device-0001"; } }
        public static string deviceModel { get { return "stand-in"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static bool supportsGyroscope { get { return true; } }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();
        public static void SetInt(string k, int v) { sValues[k] = v; }
        public static void SetFloat(string k, float v) { sValues[k] = v; }
        public static void SetString(string k, string v) { sValues[k] = v; }
        public static int GetInt(string k, int d = 0) { return sValues.TryGetValue(k, out var v) && v is int i ? i : d; }
        public static float GetFloat(string k, float d = 0) { return sValues.TryGetValue(k, out var v) && v is float f ? f : d; }
        public static string GetString(string k, string d = "") { return sValues.TryGetValue(k, out var v) && v is string s ? s : d; }
        public static bool HasKey(string k) { return sValues.ContainsKey(k); }
        public static void DeleteKey(string k) { sValues.Remove(k); }
        public static void DeleteAll() { sValues.Clear(); }
        /// <summary>
        /// Values live only in memory in this stub, and Save writes nothing, whereas Unity stores
        /// them on disk.
        /// </summary>
        public static void Save() { }
    }

    // ---------------- Input ----------------
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0, -1, 0);
        public Vector3 userAcceleration { get; set; }
        public float updateInterval { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly List<Touch> sTouches = new List<Touch>();
        static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sPendingDown = new HashSet<KeyCode>(), sPendingUp = new HashSet<KeyCode>();
        static readonly bool[] sMouseHeld = new bool[3], sMouseDown = new bool[3], sMouseUp = new bool[3];
        static readonly bool[] sPendingMouseDown = new bool[3], sPendingMouseUp = new bool[3];

        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static Vector3 mousePosition { get; set; }
        public static string inputString { get; set; } = "";

        public static int touchCount { get { return sTouches.Count; } }
        public static Touch GetTouch(int index) { return sTouches[index]; }
        public static Touch[] touches { get { return sTouches.ToArray(); } }

        /// <summary>Stand-in only: the touches the next frames read (kept until changed).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            sTouches.Clear();
            sTouches.AddRange(touches);
        }

        /// <summary>Stand-in only: a key pressed (down on the next frame, held until released).</summary>
        public static void PressKey(KeyCode k) { sPendingDown.Add(k); }
        public static void ReleaseKey(KeyCode k) { sPendingUp.Add(k); }
        public static void PressMouse(int button) { sPendingMouseDown[button] = true; }
        public static void ReleaseMouse(int button) { sPendingMouseUp[button] = true; }

        public static bool GetKey(KeyCode k) { return sHeld.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return sDown.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return sUp.Contains(k); }
        public static bool GetKey(string k) { return GetKey(Parse(k)); }
        public static bool GetKeyDown(string k) { return GetKeyDown(Parse(k)); }
        public static bool GetKeyUp(string k) { return GetKeyUp(Parse(k)); }
        static KeyCode Parse(string k) { return (KeyCode)Enum.Parse(typeof(KeyCode), k, true); }
        public static bool GetMouseButton(int b) { return sMouseHeld[b]; }
        public static bool GetMouseButtonDown(int b) { return sMouseDown[b]; }
        public static bool GetMouseButtonUp(int b) { return sMouseUp[b]; }
        public static bool anyKey { get { return sHeld.Count > 0 || sMouseHeld.Any(x => x); } }
        public static bool anyKeyDown { get { return sDown.Count > 0 || sMouseDown.Any(x => x); } }
        /// <summary>
        /// Always 0 in this stub, whereas Unity reads the configured input axis.
        /// </summary>
        public static float GetAxis(string axis) { return 0f; }

        internal static void BeginFrame()
        {
            sDown.Clear(); sUp.Clear();
            foreach (var k in sPendingDown) { sDown.Add(k); sHeld.Add(k); }
            foreach (var k in sPendingUp) { sUp.Add(k); sHeld.Remove(k); }
            sPendingDown.Clear(); sPendingUp.Clear();
            for (int i = 0; i < 3; i++)
            {
                sMouseDown[i] = sPendingMouseDown[i]; sMouseUp[i] = sPendingMouseUp[i];
                if (sMouseDown[i]) sMouseHeld[i] = true;
                if (sMouseUp[i]) sMouseHeld[i] = false;
                sPendingMouseDown[i] = sPendingMouseUp[i] = false;
            }
        }

        /// <summary>Ended and cancelled touches are lifted after the frame that reported them.</summary>
        internal static void EndFrame()
        {
            sTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < sTouches.Count; i++)
            {
                var t = sTouches[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; }
                sTouches[i] = t;
            }
        }

        internal static void Reset()
        {
            sTouches.Clear(); sHeld.Clear(); sDown.Clear(); sUp.Clear(); sPendingDown.Clear(); sPendingUp.Clear();
            for (int i = 0; i < 3; i++) sMouseHeld[i] = sMouseDown[i] = sMouseUp[i] = sPendingMouseDown[i] = sPendingMouseUp[i] = false;
            gyro = new Gyroscope();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }
}
