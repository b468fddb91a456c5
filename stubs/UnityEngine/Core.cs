// Stand-in for the game engine's value types and services (UnityEngine): vectors, colours,
// time, logging, the device (OpenURL, location, keys, audio that plays nothing), PlayerPrefs in
// a file, Resources over the registered prefabs, and blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode(); }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public struct Rect
    {
        public float height;
        /// <summary>
        /// Only the height is kept in this stub; x, y and width are dropped, unlike Unity's Rect,
        /// which stores all four.
        /// </summary>
        public Rect(float x, float y, float width, float height) { this.height = height; }
    }

    public static class Mathf
    {
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp01(float f) { return Math.Max(0f, Math.Min(1f, f)); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        /// <summary>
        /// Values smaller than 1 are compared with a fixed tolerance of 1e-6 here. For example, 0
        /// and 5e-7 count as equal. Unity scales the tolerance with the values (about 5e-13 for
        /// these two), so it tells them apart.
        /// </summary>
        public static bool Approximately(float a, float b) { return Math.Abs(a - b) < 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b))); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime = Engine.Step;
        public static float time { get { return Engine.Time; } }
        public static float timeSinceLevelLoad { get { return Engine.Time; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform { Android }
    public enum NetworkReachability { ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version = "1.0";
        /// <summary>
        /// The platform is always Android and reachability is always the local network here, unlike
        /// Unity, which reports the real device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static int targetFrameRate;
        public static int loadedLevel { get { return 0; } }
        public static readonly List<string> OpenedUrls = new List<string>();

        // the device leaves for the page, and a frame later the player is back in the game
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("open url: " + url);
            Engine.Post(() => { Engine.Pause(true); Engine.Post(() => Engine.Pause(false)); });
        }
        // the only scene is reloaded: every object goes and the start builds the scene again
        public static Action Reload;
        public static void LoadLevel(int level)
        {
            foreach (GameObject go in Engine.AllObjects().Where(g => g.transform.parent == null).ToList()) Object.Destroy(go);
            if (Reload != null) Engine.Post(Reload);
        }
        public static void Quit() { Engine.Quit(); }
    }

    public enum KeyCode { Escape }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    // the device's location comes from the setting GAME_LOCATION ("lat,lon"); without it the
    // person has location turned off
    public class LocationService
    {
        public static string Setting = Environment.GetEnvironmentVariable("GAME_LOCATION");
        public LocationServiceStatus status { get; private set; }
        bool measured;
        public bool isEnabledByUser { get { return !string.IsNullOrEmpty(Setting); } }
        public LocationInfo lastData
        {
            get
            {
                var info = new LocationInfo();
                // the last fix measured stays readable after Stop
                if (!measured) return info;
                string[] parts = Setting.Split(',');
                info.latitude = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                info.longitude = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                return info;
            }
        }
        /// <summary>
        /// The status goes to Running or Failed at once here. Unity first reports Initializing and
        /// only later Running, so a wait loop on Initializing ends at once.
        /// </summary>
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; measured |= isEnabledByUser; }
        public void Start(float accuracy) { Start(); }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public class Compass { public bool enabled; }

    public static class Input
    {
        public static readonly LocationService location = new LocationService();
        public static readonly Compass compass = new Compass();
        public static bool multiTouchEnabled;
        /// <summary>
        /// This is always false here, so no key such as Escape ever reaches the game. Unity reports
        /// the key pressed during that frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public static class Screen
    {
        /// <summary>
        /// The width is fixed at 1080 here, whatever the screen. Unity gives the real screen's
        /// width in pixels.
        /// </summary>
        public static int width { get { return 1080; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public class TouchScreenKeyboard { }

    // a key/value file in the folder GAME_PREFS_DIR names (a fresh folder is a fresh install)
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        // a float may be NaN or infinite, as the engine stores it
        static readonly JsonSerializerOptions floats = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };
        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        internal static void Reload() { values = null; }
        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value, floats);
            // Every set writes the file at once here, while Unity keeps changes in memory until
            // Save or a normal quit.
            Save();
        }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            JsonElement v;
            if (!Values.TryGetValue(key, out v)) return defaultValue;
            if (v.ValueKind == JsonValueKind.Number) return v.GetSingle();
            return v.ValueKind == JsonValueKind.String && v.GetString() is "NaN" or "Infinity" or "-Infinity" ? v.Deserialize<float>(floats) : defaultValue;
        }
    }

    // view prefabs registered by the start, blank art otherwise
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject)) return Engine.LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(type)) return Engine.LoadPrefab(path).GetComponent(type);
            // A path with no asset still gives a new blank object of the asked type here. Unity
            // gives null for a path it cannot find.
            var art = (Object)Activator.CreateInstance(type);
            art.name = path;
            return art;
        }
    }

    public class Texture : Object
    {
        public int width = 1, height = 1;
    }
    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored here; the sprite only takes the texture and its name.
            return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
        }
    }

    public class AudioClip : Object { }

    // audio plays nothing
    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool isPlaying { get; }
        public void PlayOneShot(AudioClip c) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // An active object named "Main Camera" counts here even without the MainCamera
                // tag. Unity looks only at the tag.
                foreach (GameObject go in Engine.AllObjects())
                    if ((go.tag == "MainCamera" || go.name == "Main Camera") && go.activeInHierarchy)
                        foreach (Component c in go.components) if (c is Camera cam) return cam;
                return null;
            }
        }
    }

    public class Canvas : Behaviour { }

    public class AnimationClip : Object { }

    // animations are the renderer's: the state played is kept
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public string CurrentState { get; private set; }
        public void Play(string state) { CurrentState = state; }
        public void Play(string state, int layer, float time) { Play(state); }
    }

    public class ParticleSystem : Component { }

    // sends nothing off this machine: a download finishes a frame later with a blank image
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public readonly string url;
        readonly int frame;
        public WWW(string url) { this.url = url; frame = Engine.FrameCount; }
        public bool isDone { get { return Engine.FrameCount > frame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return null; } }
        public string text { get { return ""; } }
        public Texture2D texture { get { return new Texture2D { name = url }; } }
        public void Dispose() { }
    }

    // pings no outside address: it never answers
    public class Ping
    {
        public Ping(string address) { }
        public bool isDone { get { return false; } }
    }
}
