// Stand-in for Unity's engine API: time, input, prefs, JSON, the application, the screen, the log and this machine's info.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public enum KeyCode { LeftArrow, RightArrow }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Vector2 mouse;
        /// <summary>
        /// Names other than Mouse X and Mouse Y give 0 here, while Unity throws an
        /// ArgumentException for an axis not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouse.x : axisName == "Mouse Y" ? mouse.y : 0f;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class PlayerPrefs
    {
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static readonly Dictionary<string, string> prefs = System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value.ToString();
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
        /// <summary>
        /// Prefs reach the file only through Save here, while Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
    }

    public static class JsonUtility
    {
        // The engine's serializer skips fields of type object and object[].
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { info => { foreach (var p in info.Properties.Where(p => p.PropertyType == typeof(object) || p.PropertyType == typeof(object[])).ToList()) info.Properties.Remove(p); } }
            }
        };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin")).FullName;
        /// <summary>
        /// Only logs the address, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class SystemInfo
    {
        public static string processorType =>
            (System.IO.File.Exists("/proc/cpuinfo") ? System.IO.File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"))?.Split(':', 2)[1].Trim() : null)
            ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static string graphicsDeviceName => "No GPU";
        public static string graphicsDeviceVendor => "None";
        public static int graphicsMemorySize => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
