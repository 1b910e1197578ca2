// Stand-in for the Unity engine's services: Time (fixed 1/60 s frames), Input (a virtual pad fed
// by the host), Debug (one line per message on standard output), Application, PlayerPrefs (kept in
// a file), Resources (files under Assets/Resources), Random, WWW (file URLs), Screen and settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        static readonly DateTime startTime = DateTime.UtcNow;
        static float scale = 1f;
        internal static float timeSinceLevelLoadStart;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Gives the plain frame delta, unlike Unity, which smooths deltaTime over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows the frame clock, unlike Unity, where fixedTime advances in steps of
        /// fixedDeltaTime.
        /// </summary>
        public static float fixedTime => time;
        public static float timeSinceLevelLoad => time - timeSinceLevelLoadStart;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)(DateTime.UtcNow - startTime).TotalSeconds;
        public static float timeScale
        {
            get => scale;
            set
            {
                if (value < 0f || value > 100f) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100.");
                scale = value;
            }
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
            timeSinceLevelLoadStart = 0f;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            unscaledTime += Engine.FrameTime;
            deltaTime = Engine.FrameTime * scale;
            time += deltaTime;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2, JoystickButton0 = 330 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// An immediate-mode GUI event; the engine here calls no OnGUI, so there is no current one.
    public class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public EventModifiers modifiers { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, keyDown = KeyDown, keyUp = KeyUp }

    [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

    /// The legacy input manager, served from the virtual pad state (StandIn.VirtualPad).
    public static class Input
    {
        internal static readonly Dictionary<string, float> values = new Dictionary<string, float>();
        internal static readonly Dictionary<string, float> previous = new Dictionary<string, float>();
        internal static string[] pads = new string[0];

        internal static void Reset() { values.Clear(); previous.Clear(); pads = new string[0]; VirtualPad.Clear(); }

        internal static void BeginFrame()
        {
            previous.Clear();
            foreach (var kv in values) previous[kv.Key] = kv.Value;
            VirtualPad.Apply(Engine.frame);
        }

        /// <summary>
        /// A name that was never set reads as 0 here, unlike Unity, which throws an
        /// ArgumentException for an axis or button that is not set up in the input manager.
        /// </summary>
        static float Value(string name) => values.TryGetValue(name, out float v) ? v : 0f;
        static float Previous(string name) => previous.TryGetValue(name, out float v) ? v : 0f;

        public static string[] GetJoystickNames() => (string[])pads.Clone();
        public static float GetAxisRaw(string axisName) => Value(axisName);
        /// <summary>
        /// Returns the raw value, unlike Unity, which smooths keyboard and joystick axes using each
        /// axis's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => Value(axisName);
        public static bool GetButton(string buttonName) => Value(buttonName) != 0f;
        public static bool GetButtonDown(string buttonName) => Value(buttonName) != 0f && Previous(buttonName) == 0f;
        public static bool GetButtonUp(string buttonName) => Value(buttonName) == 0f && Previous(buttonName) != 0f;
        public static bool GetMouseButton(int button) => Value("Mouse" + button) != 0f;
        public static bool GetMouseButtonDown(int button) => GetButtonDown("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => GetButtonUp("Mouse" + button);
        public static bool GetKey(KeyCode key) => Value(key.ToString()) != 0f;
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKeyUp(KeyCode key) => GetButtonUp(key.ToString());
        public static Vector3 mousePosition => new Vector3(Value("MouseX"), Value("MouseY"), 0f);
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        public static bool anyKey => values.Values.Any(v => v != 0f);
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.Raise(text, type);
            if (!StandIn.Log.echo) return;
            string prefix = type == LogType.Warning ? "Warning: " : (type == LogType.Log ? "" : type + ": ");
            Console.Out.WriteLine(prefix + text.Replace("\r\n", " | ").Replace('\n', ' ').Replace('\r', ' '));
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here, unlike Unity, which uses it to select that object
        /// when the console entry is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        /// <summary>
        /// Logs only the type name and message, unlike Unity, which also records the stack trace.
        /// </summary>
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// All DrawLine and DrawRay overloads do nothing here, unlike Unity, which draws the lines
        /// in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Does nothing here, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Spanish = 34, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string data, persistent;

        /// The Assets/ folder: set by the host, else the nearest Assets/ folder above the working directory.
        public static string dataPath
        {
            get => data ?? (data = FindAssets());
            set => data = value;
        }
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        /// A writable folder under the working directory, unless the host sets another.
        public static string persistentDataPath
        {
            get
            {
                string p = persistent ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
            set => persistent = value;
        }
        public static string temporaryCachePath => persistentDataPath;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// The version and product name are fixed here, unlike Unity, which reads them from the
        /// player settings.
        /// </summary>
        public static string version => "1.0";
        public static string productName => "Game";
        public static string companyName => string.Empty;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Listeners always get an empty stack trace here, unlike Unity, which passes the stack
        /// trace of the log call.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, string.Empty, type);

        public static void Quit() => Engine.quitRequested = true;
        /// <summary>
        /// Does nothing here, unlike Unity, which opens the URL in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { }

        static string FindAssets()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets")))
                        return Path.Combine(d.FullName, "Assets").Replace('\\', '/');
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        }
    }

    /// Keeps its values in PlayerPrefs.txt under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> store;
        static string File_ => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, string>();
                if (File.Exists(File_))
                    foreach (string line in File.ReadAllLines(File_))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) store[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return store;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// Forgets the values held in memory, so that they are read from the file again.
        internal static void Reload() => store = null;

        public static void Save() => File.WriteAllLines(File_, Store.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        /// <summary>
        /// Writes the file on every set, unlike Unity, which holds changes until Save or quit.
        /// </summary>
        static void Set(string key, string value) { Store[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0)
            => Store.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f)
            => Store.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
        public static void DeleteAll() { Store.Clear(); Save(); }
    }

    /// Loads files under Assets/Resources: text as TextAsset, images as blank sprites and textures.
    public static class Resources
    {
        static string Root => Path.Combine(Application.dataPath, "Resources");

        static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (typeof(TextAsset).IsAssignableFrom(type) || (type == typeof(Object) && !IsImage(file)))
                return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { name = name };
            if (typeof(Sprite).IsAssignableFrom(type)) return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            if (typeof(Texture2D).IsAssignableFrom(type) || type == typeof(Texture) || type == typeof(Object)) return new Texture2D(1, 1) { name = name };
            if (typeof(AudioClip).IsAssignableFrom(type)) return new AudioClip { name = name };
            return null;
        }
        static bool IsImage(string f) => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
            return file == null ? null : LoadFile(file, type);
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            string full = Path.Combine(Root, path);
            var files = new List<string>();
            if (Directory.Exists(full)) files.AddRange(Directory.GetFiles(full));
            else if (Directory.Exists(Path.GetDirectoryName(full)))
                files.AddRange(Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*"));
            return files.Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).Select(f => LoadFile(f, type)).Where(o => o != null).ToArray();
        }
        public static void UnloadUnusedAssets() { }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int seed { set => InitState(value); }
        public static float value => (float)rng.NextDouble();
        /// A float in [min, max] (both inclusive, as in Unity).
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        /// An int in [min, max) (max exclusive, as in Unity); min when max &lt;= min.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - z * z); return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
    }

    /// Reads file URLs ("file://...") at once; other schemes fail with an error.
    public class WWW : IDisposable
    {
        public string url { get; }
        public string error { get; }
        public byte[] bytes { get; }
        public string text => bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
        public bool isDone => true;
        public float progress => 1f;

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) { error = "Cannot connect to destination host"; return; }
            string path = Uri.UnescapeDataString(url.Substring(5));
            while (path.StartsWith("//")) path = path.Substring(1);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = e is FileNotFoundException || e is DirectoryNotFoundException ? "404 Not Found" : e.Message; bytes = new byte[0]; }
        }
        public void Dispose() { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// A fixed value, unlike Unity, which reports the display's DPI or 0 when it is unknown.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The same fixed string on every machine, unlike Unity, which returns an identifier for
        /// each device.
        /// </summary>
        public static string deviceUniqueIdentifier => "standin-device";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}

namespace StandIn
{
    /// Whether Debug.Log lines are echoed to standard output (the host and tests may turn it off).
    public static class Log
    {
        public static bool echo = true;
    }

    /// The virtual pad the stand-in's Input serves: control values and connected pad names, each set
    /// from a given frame on.
    public static class VirtualPad
    {
        static readonly List<(int frame, string name, float value, string[] pads)> script = new List<(int, string, float, string[])>();

        /// From this frame on, the control reads this value.
        public static void At(int frame, string name, float value) => script.Add((frame, name, value, null));
        /// From this frame on, these pads are connected.
        public static void PadsAt(int frame, params string[] names) => script.Add((frame, null, 0f, names));
        /// Sets a control now.
        public static void Set(string name, float value) => UnityEngine.Input.values[name] = value;
        /// Sets the connected pads now.
        public static void SetPads(params string[] names) => UnityEngine.Input.pads = names;

        internal static void Clear() => script.Clear();

        internal static void Apply(int frame)
        {
            foreach (var e in script.Where(s => s.frame <= frame).ToList())
            {
                script.Remove(e);
                if (e.pads != null) UnityEngine.Input.pads = e.pads;
                else UnityEngine.Input.values[e.name] = e.value;
            }
        }
    }
}
