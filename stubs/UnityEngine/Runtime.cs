// Stand-in for Unity's runtime services: Resources, PlayerPrefs, Application, Time, Input, Screen, Debug,
// assets (TextAsset, Sprite, Material) and the canvas types. The art is missing: sprites and materials
// are blank placeholders named after their path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Sprite : Object
    {
        // a blank placeholder has no art of its own: one size for all
        public Rect rect { get; } = new Rect(0, 0, 32, 32);
    }

    public class Material : Object { }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class RectTransformUtility
    {
        /// <summary>A screen-space canvas: one screen pixel is one world unit.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The camera and the plane of the rectangle are ignored, and the result is always
            // true. Unity can return false when the screen point's ray misses the rectangle's
            // plane.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".json", ".txt", ".bytes" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file));
                }
                return null;
            }
            if (Player.resources.TryGetValue(path, out var asset)) return asset as T;
            // A sprite or material path that was not registered gives a named blank placeholder
            // here, cached per type and path. Unity returns null for a missing resource.
            if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Material))
            {
                string key = typeof(T).Name + ":" + path;
                if (!placeholders.TryGetValue(key, out var placeholder))
                {
                    placeholder = (Object)Activator.CreateInstance(typeof(T));
                    placeholder.name = path;
                    placeholders[key] = placeholder;
                }
                return (T)placeholder;
            }
            return null;
        }

        /// <summary>
        /// Always empty here; Unity returns every matching asset under that Resources folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        internal static void Unload() { values = null; }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        /// <summary>Writes the values to their file (every change is written through as well).</summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));

        private static void Set<T>(string key, T value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
    }

    public static class Application
    {
        /// <summary>Environment variable that points the data folder elsewhere (tests use a fresh temporary folder).</summary>
        public const string DataPathVariable = "GAME_PERSISTENT_DATA_PATH";

        public static bool runInBackground { get; set; }

        public static event Action<string, string, LogType> logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EpidemicCity");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() => Player.Quit();

        internal static void Log(string message, LogType type)
        {
            Console.Error.WriteLine(message);
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);

        public static void LogError(object message)
        {
            Player.Errors.Add(message?.ToString());
            Application.Log(message?.ToString(), LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Player.Errors.Add(exception.ToString());
            Application.Log(exception.ToString(), LogType.Exception);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Player.FrameTime;
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only the left button (0) can ever be down here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here; Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}

// imported by the game, nothing of them is called: one type each, so that the namespaces exist
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace Unity.Collections
{
    public enum Allocator { None, Temp, TempJob, Persistent }
}
