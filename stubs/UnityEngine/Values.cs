// Stand-in for the Unity engine (UnityEngine): Application, Time, Screen, Input, PlayerPrefs, Debug, math values and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string dataPath { get { return Path.Combine(EngineHost.ProjectPath, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.levels.Add(new KeyValuePair<string, AsyncOperation>(levelName, op));
            return op;
        }

        public static void CaptureScreenshot(string filename) { Engine.screenshots.Add(filename); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 30f;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 750 by 1334 in this stub, unlike Unity, which reports the real
        /// display or window size.
        /// </summary>
        public static int width { get { return 750; } }
        public static int height { get { return 1334; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;
        private static string loadedFrom;

        private static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != File_)
                {
                    loadedFrom = File_;
                    values = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(loadedFrom)) : null;
                    values = values ?? new Dictionary<string, int>();
                }
                return values;
            }
        }

        private static void Save() { File.WriteAllText(File_, JsonConvert.SerializeObject(Values)); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Each SetInt rewrites the JSON file at once in this stub, unlike Unity, which keeps
        /// changes in memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static int GetInt(string key) { int v; return Values.TryGetValue(key, out v) ? v : 0; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger logger { get; } = new Logger();
        public static void Log(object message) { if (logger.logEnabled) Console.Error.WriteLine(message); }
        public static void LogError(object message) { if (logger.logEnabled) Console.Error.WriteLine("Error: " + message); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
    }

    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            // An unknown layer name is appended and gets a new index here, unlike Unity, which
            // returns -1 for a name that is not defined.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        internal static Vector3 Sum(Vector3 a, Vector3 b, float sign) { return new Vector3(a.x + sign * b.x, a.y + sign * b.y, a.z + sign * b.z); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Rect
    {
        /// <summary>
        /// The x and y arguments are dropped in this stub, unlike Unity's Rect, which keeps its
        /// position.
        /// </summary>
        public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }

        public float width { get; set; }
        public float height { get; set; }
    }

    public static class GUI
    {
        /// <summary>
        /// Never reports a click in this stub, unlike Unity, which returns true on the frame the
        /// button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            if (className == "currentActivity" && EngineHost.CurrentActivity != null) EngineHost.CurrentActivity(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("currentActivity");
            return default(T);
        }

        public void Dispose() { }
        public override string ToString() { return "AndroidJavaObject(" + className + ")"; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
