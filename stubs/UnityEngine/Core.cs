// Stand-in for the Unity engine's core services (UnityEngine): Debug, Application, PlayerPrefs
// (kept in a file), JsonUtility (Unity's field rules over Newtonsoft.Json), Resources (text files
// from the output's Resources folder), Input fed by the host, Screen, the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    /// <summary>Log lines go to the console and to Application.logMessageReceived.</summary>
    public static class Debug
    {
        /// <summary>When false the console stays quiet (the log event still fires).</summary>
        public static bool toConsole = true;

        static void Write(object message, LogType type, string stack = "")
        {
            string text = message == null ? "Null" : message.ToString();
            if (toConsole) Console.Error.WriteLine("[" + type + "] " + text + (stack != "" ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? ""); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        public static void DebugBreak() { }
    }

    /// <summary>The running application; folders come from the settings GAME_SAVE_DIR and GAME_STREAMING_DIR (full paths, a relative one from the working folder).</summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }

        static string saveDir = Path.GetFullPath(Setting("GAME_SAVE_DIR", Path.Combine(Path.GetTempPath(), "game-save")));
        static string streamingDir = Path.GetFullPath(Setting("GAME_STREAMING_DIR", Path.Combine(Path.GetTempPath(), "game-streaming")));
        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(saveDir); return saveDir; }
            // Unity's persistentDataPath has no setter. Here a test can point it elsewhere, and
            // the next PlayerPrefs access then reloads from the new folder.
            set { saveDir = value; }
        }
        public static string streamingAssetsPath
        {
            get { Directory.CreateDirectory(streamingDir); return streamingDir; }
            set { streamingDir = value; }
        }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static bool isPlaying = true;
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string identifier = "com.example.sniper";
        public static string version = "1.0";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        /// <summary>True once Quit was called; the host ends its loop.</summary>
        public static bool quitRequested;

        /// <summary>
        /// Only writes a log line. Unity opens the URL in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Only sets quitRequested for the host to read. Unity's player shuts down, and Quit is
        /// ignored in the editor.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
    }

    /// <summary>Small saved values, kept in playerprefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Store
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    store = new Dictionary<string, object>();
                    if (File.Exists(path))
                        foreach (KeyValuePair<string, object> pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)))
                            store[pair.Key] = pair.Value is long l ? (object)(int)l : pair.Value is double d ? (object)(float)d : pair.Value;
                }
                return store;
            }
        }

        public static bool HasKey(string key) { return Store.ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Store.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Store.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Store.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        /// <summary>
        /// Each setter here rewrites the whole file at once. Unity keeps changes in memory until
        /// Save or application quit.
        /// </summary>
        public static void SetString(string key, string value) { Store[key] = value; Save(); }
        public static void SetInt(string key, int value) { Store[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Store[key] = value; Save(); }
        public static void DeleteKey(string key) { Store.Remove(key); Save(); }
        public static void DeleteAll() { Store.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Store)); }
    }

    /// <summary>JSON by Unity's rules: public and [SerializeField] fields, no properties, enums as numbers.</summary>
    public static class JsonUtility
    {
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) members.Add(f);
                return members;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return JsonConvert.DeserializeObject(json, type, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    /// <summary>A text file loaded as an asset.</summary>
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }

    /// <summary>Loads assets by path from the Resources folder beside the program; prefabs the host registers.</summary>
    public static class Resources
    {
        /// <summary>Objects the host registers under a path, as the project's Resources folders hold prefabs.</summary>
        public static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object o) && type.IsInstanceOfType(o)) return o;
            // Only registered objects and text files on disk are found, so any type a TextAsset
            // cannot be cast to gives null unless registered. Unity's Resources.Load can load any
            // asset type from the build's Resources folders.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = path };
        }
    }

    /// <summary>Layers by name: the host registers the names the scene would have.</summary>
    public struct LayerMask
    {
        public int value;
        public static readonly Dictionary<string, int> names = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
        public static int NameToLayer(string layerName) { return names.TryGetValue(layerName, out int l) ? l : -1; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    /// <summary>Keys and the pointer as the host feeds them: held keys, presses of this frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static bool multiTouchEnabled = true;
        /// <summary>
        /// Always zero here. Unity counts the fingers touching the screen on touch devices.
        /// </summary>
        public static int touchCount { get { return 0; } }

        /// <summary>The host taps a key: down and held this frame, up the next.</summary>
        public static void PressKey(KeyCode key) { held.Add(key); down.Add(key); }
        internal static void EndFrame()
        {
            up.Clear();
            // A key tapped by PressKey is held for that one frame only and reports up on the next,
            // so a long hold cannot be fed. In Unity, GetKey stays true for as long as the key is
            // physically down.
            foreach (KeyCode k in down) { held.Remove(k); up.Add(k); }
            down.Clear();
        }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
    }

    /// <summary>The screen the host pretends to have.</summary>
    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 160f;
    }

    public enum CursorLockMode { None, Locked, Confined }
    /// <summary>The pointer's lock state (held only).</summary>
    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>What the device can do: every texture format.</summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Every format is reported as supported. Unity asks the graphics device and can return
        /// false.
        /// </summary>
        public static bool SupportsTextureFormat(TextureFormat format) { return true; }
        public static string deviceUniqueIdentifier = "local-device";
        public static string deviceModel = "host";
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    // ---- inspector attributes ----

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }
    /// <summary>A heading above a field; the game reads <see cref="header"/> by reflection.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    /// <summary>
    /// Both attributes drop their arguments. Unity's TextAreaAttribute keeps minLines and maxLines,
    /// and RangeAttribute keeps min and max as readable fields.
    /// </summary>
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
}
