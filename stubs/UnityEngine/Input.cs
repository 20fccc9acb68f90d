// Stand-in for the 3D engine (not the engine itself): input as the host sets it for each frame,
// platform and screen settings, simulated time, the console log, stored preferences and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Holds what the host set through EngineHost for the current frame.</summary>
    public static class Input
    {
        internal static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        internal static Vector3 position;
        internal static Vector2 scroll;
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] frameTouches = new Touch[0];

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static Vector3 mousePosition => position;
        public static Vector2 mouseScrollDelta => scroll;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static Touch[] touches => (Touch[])frameTouches.Clone();
        public static int touchCount => frameTouches.Length;

        /// <summary>Ends the frame: presses, releases, scrolling, axes and touches last one frame; held buttons and position stay.</summary>
        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
            scroll = default;
            axes.Clear();
            frameTouches = new Touch[0];
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public static class Application
    {
        /// <summary>A desktop player unless the host sets another through EngineHost.Platform.</summary>
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>Frames per simulated second; 30 is used while it is not set (-1).</summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>A fixed 1920 by 1080 screen.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = -2;
    }

    /// <summary>Simulated time: each EngineHost.Step is one frame of 1 / Application.targetFrameRate seconds.</summary>
    public static class Time
    {
        internal static double now;

        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Writes to the console's error stream, so the host's own output stays apart.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    /// <summary>Kept in the JSON file EngineHost.PlayerPrefsFile names, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && file == EngineHost.PlayerPrefsFile) return values;
                file = EngineHost.PlayerPrefsFile;
                values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                        values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : pair.Value.GetString();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        internal static void Forget() => values = null;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Loads take effect at the end of the frame: the live objects go, then the host's builder for that name runs.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Loop.pendingScene = sceneName;
        public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);
    }
}
