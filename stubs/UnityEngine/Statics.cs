// Stand-in for the Unity engine (UnityEngine): the static services Time, Input, Screen, Debug,
// PlayerPrefs and Application.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)PlayerLoop.clock.Elapsed.TotalSeconds; } }
    }

    public static class Input
    {
        static Touch[] _touches = new Touch[0];

        /// <summary>The touches of the current frame; the host sets them before a frame.</summary>
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } set { _touches = value ?? new Touch[0]; } }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static bool GetMouseButton(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { PlayerLoop.output(Text(message)); }
        public static void LogWarning(object message) { PlayerLoop.output("Warning: " + Text(message)); }
        public static void LogError(object message) { PlayerLoop.output("Error: " + Text(message)); }
    }

    /// <summary>Preferences, kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
    }

    public static class Application
    {
        /// <summary>Where the app's package lies; set by the host.</summary>
        public static string dataPath { get; set; } = "";
        /// <summary>Where the app may write files; set by the host.</summary>
        public static string persistentDataPath { get; set; } = "";

        public static void Quit() { PlayerLoop.quitFlag = true; }

        /// <summary>At the end of the frame, writes a blank PNG into persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            PlayerLoop.screenshots.Add(System.IO.Path.Combine(persistentDataPath, filename));
        }
    }
}
