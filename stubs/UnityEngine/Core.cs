// Stand-in for Unity's engine services: Debug, Time, Application, PlayerPrefs, Resources, TextAsset, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Engine services run without an engine: Debug prints to the console, Time moves only when
    /// EngineLoop advances it, and PlayerPrefs persist to a JSON file. Resources reads files or
    /// builds placeholders instead of Unity's packed assets.
    /// </summary>
    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(string s) { lock (gate) Console.WriteLine(s); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception e) => Write("Exception: " + e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)EngineLoop.clock.Elapsed.TotalSeconds;
        internal static void Advance(float real)
        {
            frameCount++;
            unscaledDeltaTime = real; unscaledTime += real;
            deltaTime = real * timeScale; time += deltaTime; timeSinceLevelLoad += deltaTime;
        }
        internal static void ResetClock() { time = deltaTime = unscaledTime = unscaledDeltaTime = timeSinceLevelLoad = 0; timeScale = 1; frameCount = 0; }
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        /// <summary>
        /// version, internetReachability and systemLanguage are settable here, unlike Unity's
        /// read-only ones; isMobilePlatform is always false and OpenURL only logs the link.
        /// </summary>
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool isMobilePlatform => false;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store store; static string loadedFrom;
        /// <summary>
        /// Prefs live in prefs.json under GAME_PREFS_DIR, or under .game-prefs in the user's home
        /// when that variable is unset or empty, and the store is read again when that folder
        /// changes.
        /// </summary>
        internal static string Folder => Environment.GetEnvironmentVariable("GAME_PREFS_DIR") is string d && d != "" ? d
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs");
        static string FilePath => Path.Combine(Folder, "prefs.json");
        static Store S
        {
            get
            {
                var p = FilePath;
                if (store == null || loadedFrom != p)
                {
                    loadedFrom = p;
                    store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p)) : new Store();
                }
                return store;
            }
        }
        internal static void Forget() { store = null; loadedFrom = null; }
        public static void Save() { Directory.CreateDirectory(Folder); File.WriteAllText(FilePath, JsonSerializer.Serialize(S)); }
        /// <summary>
        /// Every set writes the whole file at once, where Unity writes prefs on Save or on quit;
        /// setting a key also drops any value it held under another type.
        /// </summary>
        static void Set<T>(Dictionary<string, T> d, string key, T v) { var s = S; s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); d[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(S.ints, key, value);
        public static void SetString(string key, string value) => Set(S.strings, key, value);
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> scripts = new Dictionary<string, Type>();
        static int assemblyCount;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            return cache[(path, type)] = Create(path, type);
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        /// <summary>
        /// Where Unity's Load gives null for a path with no asset, here only a TextAsset load does.
        /// Otherwise a file under ResourcesRoot (tried with .json, .txt, .bytes, then no extension)
        /// loads as text; failing that, a placeholder GameObject named after the path's last part
        /// carries the MonoBehaviour of that name; for other types a bare instance of the type is
        /// made.
        /// </summary>
        static Object Create(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in new[] { ".json", ".txt", ".bytes", "" })
                {
                    var f = Path.Combine(EngineLoop.ResourcesRoot, path + ext);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = name };
                }
                if (type == typeof(TextAsset)) return null;
                return Load(path, typeof(GameObject)); // an untyped load of a prefab gives the same asset as Load<GameObject>
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name) { asset = true };
                var script = Script(name);
                Component asked = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? go.GetComponent(type) ?? go.AddComponent(type) : null;
                if (script != null && go.GetComponent(script) == null) go.AddComponent(script);
                if (asked == null && typeof(Component).IsAssignableFrom(type)) asked = go.GetComponent(type);
                foreach (var c in go.components) BlankArt(c, name);
                return type == typeof(GameObject) || type == typeof(Object) ? go : asked;
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        // Never null for art: null Sprite/Material properties of a placeholder get blank ones.
        internal static void BlankArt(Component c, string name)
        {
            foreach (var p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if ((p.PropertyType == typeof(Sprite) || p.PropertyType == typeof(Material)) && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    try { if (p.GetValue(c) == null) { var a = (Object)Activator.CreateInstance(p.PropertyType, true); a.name = name; p.SetValue(c, a); } } catch { }
        }

        static Type Script(string name)
        {
            lock (scripts)
            {
                var all = AppDomain.CurrentDomain.GetAssemblies();
                if (all.Length != assemblyCount) { scripts.Clear(); assemblyCount = all.Length; }
                if (scripts.TryGetValue(name, out var t)) return t;
                t = all.Where(a => !a.IsDynamic && a != EngineLoop.stubs && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .FirstOrDefault(x => x.Name == name && !x.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(x));
                return scripts[name] = t;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
