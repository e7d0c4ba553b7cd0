// Stand-in for the Unity engine: Application, Debug, PlayerPrefs, Input, Time and Resources, as the
// game's scripts call them. Not the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public enum SystemLanguage { Unknown, English, Russian, Ukrainian, German, French, Spanish }

    public struct LocationInfo { }

    public static class Application
    {
        static string persistent = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
        static string cache = Path.Combine(Path.GetTempPath(), "unity-stand-in", "cache");

        /// <summary>The app's data folder; the host may set it before the scripts first read it.</summary>
        public static string persistentDataPath { get { Directory.CreateDirectory(persistent); return persistent; } set { persistent = value; } }
        public static string temporaryCachePath { get { Directory.CreateDirectory(cache); return cache; } set { cache = value; } }
        public static string loadedLevelName { get; private set; }

        /// <summary>The language of the current UI culture, Unknown where it has none here.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (!c.IsNeutralCulture && c.Parent != CultureInfo.InvariantCulture) c = c.Parent;
                SystemLanguage lang;
                return Enum.TryParse(c.EnglishName, out lang) ? lang : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>Prints the scene's name and destroys every object not kept by DontDestroyOnLoad.</summary>
        public static void LoadLevel(string name)
        {
            Console.WriteLine("LoadLevel: " + name);
            loadedLevelName = name;
            foreach (GameObject root in Host.Roots().Where(r => !r.kept)) Object.Destroy(root);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    /// <summary>Kept in memory; Save writes them to a file beside (not inside) persistentDataPath, read back on first use.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> values;

        static string FilePath { get { return Application.persistentDataPath.TrimEnd('/', '\\') + ".prefs.json"; } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) { return Host.keyDown == key; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)(Host.clock.Elapsed.TotalSeconds + Host.skipped); } }
    }

    /// <summary>Every asset is a blank placeholder named after its path: a GameObject with a RectTransform
    /// (a prefab asset), a Sprite or an AudioClip.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object o;
            string key = typeof(T).Name + ":" + path;
            if (!loaded.TryGetValue(key, out o) || o == null)
            {
                if (typeof(T) == typeof(GameObject))
                {
                    var go = new GameObject(path.Split('/').Last());
                    Host.MarkAsset(go);
                    go.AddComponent<RectTransform>();
                    o = go;
                }
                else o = (Object)Activator.CreateInstance(typeof(T), true);
                o.name = o.name ?? path;
                loaded[key] = o;
            }
            return (T)o;
        }

        public static void UnloadAsset(Object asset) { }
    }
}
