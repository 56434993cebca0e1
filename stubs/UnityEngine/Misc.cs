// Stand-in for Unity's static services, assets and non-UI components (not Unity's code): Application, Time, Input, PlayerPrefs, JsonUtility, Debug, ...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived, logMessageReceivedThreaded;
        public static event Func<bool> wantsToQuit;
        /// <summary>
        /// This is always "1.0", unlike Unity, which returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version => "1.0";
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// This is always local-network reachability, unlike Unity, which reports the device's
        /// actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// This is always true, unlike Unity, which reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = System.Globalization.CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !Equals(c, c.Parent)) c = c.Parent;
                return c.Name == "" ? SystemLanguage.English : Enum.TryParse(c.EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }
        /// <summary>
        /// The URL is only written to the error stream. Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.Error.WriteLine("[url] " + url);

        // Every wantsToQuit handler is asked; when all agree the player quits at the end of the frame.
        public static void Quit()
        {
            if (Host.Quitting) return;
            if (wantsToQuit != null)
                foreach (Func<bool> ask in wantsToQuit.GetInvocationList()) if (!ask()) return;
            Host.Quitting = Host.quitPending = true;
        }

        internal static void Log(LogType type, string message)
        {
            // The stack trace is always passed empty, unlike Unity, which passes the stack of the
            // logging call.
            logMessageReceived?.Invoke(message, "", type);
            logMessageReceivedThreaded?.Invoke(message, "", type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always false. Unity returns true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message, Object context = null) => Write(LogType.Log, "[log] ", message);
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, "[warn] ", message);
        public static void LogError(object message, Object context = null) => Write(LogType.Error, "[error] ", message);
        public static void LogException(Exception e, Object context = null) => Write(LogType.Exception, "[error] ", e);
        public static void Assert(bool condition, string message = "Assertion failed") { if (!condition) Write(LogType.Assert, "[error] ", message); }
        static void Write(LogType type, string prefix, object message)
        {
            Console.Error.WriteLine(prefix + message);
            Application.Log(type, message?.ToString());
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        // With a fixed step the real clock is the frames' clock too, so timed waits do not take real time.
        public static float realtimeSinceStartup => Host.FixedStep > 0 ? Host.unscaledTime : (float)Host.clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static void Press(KeyCode k) => pressed.Add(k);
        internal static void BeginFrame() { down = pressed; pressed = new HashSet<KeyCode>(); }
        internal static void EndFrame() => down.Clear();
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        /// <summary>
        /// This is true only on the frame a key is pressed. In Unity, GetKey stays true on every
        /// frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode k) => down.Contains(k);
        /// <summary>
        /// Mouse input is never reported: no button press and a position of zero. Unity reports the
        /// real mouse.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        /// <summary>
        /// The screen size is always 1920 by 1080, unlike Unity, which reports the actual display
        /// or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    // A real store: one JSON file under persistentDataPath, written on every change and on Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static readonly object gate = new object();
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs => prefs ??= System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
        /// <summary>
        /// Every change is written to the file at once. Unity keeps changes in memory and writes
        /// them on Save or on quit.
        /// </summary>
        static void Set(string key, object value) { lock (gate) { Prefs[key] = value; Save(); } }
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static string GetString(string key, string defaultValue = "") { lock (gate) return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Prefs.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
        public static void DeleteKey(string key) { lock (gate) { Prefs.Remove(key); Save(); } }
        public static void DeleteAll() { lock (gate) { Prefs.Clear(); Save(); } }
        public static void Save() { lock (gate) System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs)); }
    }

    // Unity's rules (public or [SerializeField] fields of serializable types, no properties, no dictionaries) on Newtonsoft.Json.
    public static class JsonUtility
    {
        class Rules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var fields = new List<MemberInfo>();
                for (var k = t; k != null && k != typeof(object) && !(k.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(k)); k = k.BaseType)
                    fields.InsertRange(0, k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => Clone.Serialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)));
                return fields;
            }
            // Overwriting fills nested objects in place but replaces arrays and lists; null strings and lists are written empty.
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                var t = p.PropertyType;
                bool list = t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
                p.Readable = p.Writable = true;
                p.ObjectCreationHandling = list ? ObjectCreationHandling.Replace : ObjectCreationHandling.Reuse;
                if (list || t == typeof(string)) p.ValueProvider = new Empty { inner = p.ValueProvider, type = t };
                return p;
            }
        }
        class Empty : IValueProvider
        {
            internal IValueProvider inner;
            internal Type type;
            public object GetValue(object target) => inner.GetValue(target) ?? (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Rules(), NullValueHandling = NullValueHandling.Ignore,
        };
        public static string ToJson(object obj, bool prettyPrint = false) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => json == null ? default : JsonConvert.DeserializeObject<T>(json, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// This is always 0, unlike Unity, which reports the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
    }

    public static class GUILayout { public static void Label(string text) { } }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string menuName; }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public class Texture : Object
    {
        public virtual int width { get; internal set; }
        public virtual int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4, TextureFormat.ARGB32, false);
    }

    public static class ImageConversion
    {
        // Nothing is drawn, so loading an image only takes its size from the PNG or JPEG header.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
                if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                {
                    tex.height = data[i + 5] << 8 | data[i + 6];
                    tex.width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot and pixelsPerUnit arguments are ignored here. Unity stores both in the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text = "") { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public struct CharacterInfo { }

    public sealed class Font : Object
    {
        public CharacterInfo[] characterInfo { get; set; }
        /// <summary>
        /// This does nothing, unlike Unity, which renders the characters into the font texture and
        /// updates characterInfo.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }

    public class Material : Object { }
    public class AudioClip : Object { }
    public class AssetBundle : Object { }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreRender, onPostRender;
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main => Host.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
    }

    public sealed class Canvas : Behaviour { public static void ForceUpdateCanvases() { } }
    public sealed class CanvasGroup : Behaviour { public float alpha = 1; }
    public sealed class CanvasRenderer : Component { public void SetMaterial(Material material, Texture texture) { } }
    /// <summary>
    /// No sound is played, unlike Unity.
    /// </summary>
    public sealed class AudioSource : Behaviour { public void PlayOneShot(AudioClip clip) { } }
    public class Collider : Component { }

    public sealed class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }
    public struct RaycastHit { public Collider collider => null; }
    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static implicit operator int(LayerMask m) => m.value;
    }

    // No colliders exist in the stand-in, so a ray hits nothing.
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool autoSimulation { get; set; } = true;
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default; return false; }
    }

    public sealed class Animator : Behaviour { }
    public struct AnimatorStateInfo { }
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    // The stand-in has no scene files: the objects the player built are the only scene.
    public struct Scene
    {
        public string name;
        /// <summary>
        /// This always gives an empty array. Unity returns the root objects of a loaded scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() => new GameObject[0];
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return null;
        }
        public static Scene GetSceneByName(string name) => new Scene { name = name };
        public static AsyncOperation UnloadSceneAsync(Scene scene) => new AsyncOperation { isDone = true };
    }
}

// Namespaces the scripts import without using a member of them.
namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.Scripting { public class PreserveAttribute : System.Attribute { } }
namespace UnityEngine.Serialization { public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } } }
