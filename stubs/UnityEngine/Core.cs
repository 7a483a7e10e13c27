// Stand-in for UnityEngine's value types, static services and assets: math structs, Time,
// Random (seedable), Debug, Application, Screen, PlayerPrefs (one JSON file), Resources (files
// under Resources/), Input (Escape from the player's `back`), audio and art placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// Exact comparison here; Unity's Vector3 == treats vectors as equal when their difference
        /// is within a small tolerance.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            // t is not clamped here, so t = 2 from (0,0,0) to (1,0,0) gives (2,0,0); Unity's
            // Vector3.Lerp clamps t to 0..1 and gives (1,0,0).
            return a + (b - a) * t;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }

        /// <summary>
        /// Exact per-channel comparison here; Unity's Color == allows a small tolerance.
        /// </summary>
        public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            // Unlike Unity's Color.Lerp, t is not clamped to 0..1, so values past 1 overshoot b.
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0, 1);
        }
    }

    /// <summary>UnityEngine.Random; TTS_SEED seeds it so a run can be repeated.</summary>
    public static class Random
    {
        static System.Random generator = new System.Random();

        internal static void InitFromEnvironment()
        {
            string seed = Environment.GetEnvironmentVariable("TTS_SEED");
            generator = int.TryParse(seed, out int s) ? new System.Random(s) : new System.Random();
        }

        /// <summary>Integer range, max exclusive; an empty range returns min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        /// <summary>Float range, both ends inclusive.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Host.FrameTime; } }
        public static float time { get { return Host.time; } }
        public static float timeSinceLevelLoad { get { return Host.timeSinceLevelLoad; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Host.Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Host.Log("Error: " + message);
        }

        public static void LogException(Exception e)
        {
            Host.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed here; Unity returns the version set for the built application.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>TTS_DATA_DIR, default the folder "data" in the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("TTS_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// The program's own folder here, while Unity gives the project's Assets folder in the
        /// editor and the player's data folder in a build.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.quitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size here; Unity reports the real screen size in pixels.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed name here; Unity reports the device's model.
        /// </summary>
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public class WWW
    {
        /// <summary>Form encoding: space becomes '+', as Unity's WWW.EscapeURL does.</summary>
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }

    /// <summary>Kept in memory, written as one JSON object to persistentDataPath/playerprefs.json.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        internal static void Reset()
        {
            values = new Dictionary<string, object>();
        }

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            JObject json = JObject.Parse(File.ReadAllText(FilePath));
            foreach (JProperty p in json.Properties())
            {
                switch (p.Value.Type)
                {
                    case JTokenType.Integer:
                        values[p.Name] = p.Value.Value<int>();
                        break;
                    case JTokenType.Float:
                        values[p.Name] = p.Value.Value<float>();
                        break;
                    default:
                        values[p.Name] = p.Value.Value<string>();
                        break;
                }
            }
        }

        public static void Save()
        {
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in values)
            {
                if (pair.Value is float f) json[pair.Key] = new JValue(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                else json[pair.Key] = JToken.FromObject(pair.Value);
            }
            File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value ?? "";
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset()
        {
            content = "";
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text { get { return content; } }
    }

    /// <summary>Loads Resources/&lt;path&gt;.json or .txt from the program's folder; null when absent.</summary>
    public static class Resources
    {
        public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path, Type type)
        {
            // Only text assets load here, and only from .json or .txt files; Unity's
            // Resources.Load also returns sprites, audio clips, prefabs and other assets from any
            // Resources folder.
            if (type != typeof(TextAsset) && type != typeof(Object)) return null;
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    /// <summary>Only Escape is ever pressed: the player's `back` releases it for one frame.</summary>
    public static class Input
    {
        public static bool GetKeyUp(KeyCode key)
        {
            return key == KeyCode.Escape && Host.escapeUp;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get { return 64; } }
        public virtual int height { get { return 64; } }
    }

    public class Texture2D : Texture
    {
    }

    /// <summary>Blank art: a sprite over a blank 64x64 texture.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; } = new Texture2D();
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here; Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float spatialBlend;
        bool playing;
        bool paused;

        /// <summary>
        /// Nothing plays, so this stays true until Pause or Stop; Unity's isPlaying turns false
        /// once a non-looping clip reaches its end.
        /// </summary>
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
            paused = false;
            if (gameObject != null) Debug.Log("audio: play " + (clip != null ? clip.name : "none") + " on " + name);
        }

        public void Pause()
        {
            if (playing && gameObject != null) Debug.Log("audio: pause " + (clip != null ? clip.name : "none") + " on " + name);
            paused = paused || playing;
            playing = false;
        }

        /// <summary>Resumes a paused source where it stopped; a source that was not paused stays as it is.</summary>
        public void UnPause()
        {
            playing = playing || paused;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Debug.Log("particles: play " + name);
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty here; Unity rebuilds the layout of all canvases at once.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    internal static class StandInState
    {
        internal static void ResetAll()
        {
            SceneFiller.Reset();
            PlayerPrefs.Reset();
            DG.Tweening.DOTween.Reset();
            Spine.Unity.SkeletonRenderer.Reset();
            Advertisements.Advertisement.Reset();
            GoogleMobileAds.Api.AdStandIn.Reset();
            AudienceNetwork.AdStandIn.Reset();
            YouAPPiSDK.Api.YouAppi.Reset();
            Purchasing.IAPButton.IAPButtonStoreManager.Reset();
            global::LocalNotification.Reset();
        }
    }
}
