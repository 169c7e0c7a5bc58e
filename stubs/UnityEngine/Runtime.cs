// Stand-in for Unity's runtime services (UnityEngine): Application, Time, Debug, Input, scenes,
// screen and display, XR settings, JsonUtility and the inspector attributes. Only what the
// project's code calls; the host (example or test) sets time, keys, axes and the mouse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Application
    {
        static string data;
        /// <summary>A folder under the working directory, so "dataPath/../x" is the working directory.</summary>
        public static string dataPath
        {
            get
            {
                // Unlike Unity, whose dataPath is the game's data folder and read-only, this stub
                // makes a Program_Data folder under the working directory, with forward slashes,
                // creates it on first read, and lets the host set it.
                if (data == null) { data = Path.Combine(Directory.GetCurrentDirectory(), "Program_Data").Replace('\\', '/'); Directory.CreateDirectory(data); }
                return data;
            }
            set => data = value;
        }
        public static string productName { get; set; } = "Program";
        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// Unity reports the system language. Here it comes from the current UI culture's parent
        /// name, such as English for en-US, and falls back to English when that name is not one of
        /// these enum values.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.Parent.EnglishName, out SystemLanguage l) ? l : SystemLanguage.English;
        /// <summary>
        /// Unity's Quit ends the player. Here it only raises a flag on Engine, and CancelQuit
        /// raises another.
        /// </summary>
        public static void Quit() => Engine.quitRequested = true;
        public static void CancelQuit() => Engine.quitCancelled = true;
    }

    public enum SystemLanguage { English, French, German, Spanish, Italian, Unknown }

    public static class Time
    {
        internal static bool inFixedStep;
        static float frameDelta, scaled, unscaled;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float smoothDeltaTime { get; private set; }
        public static float time => inFixedStep ? fixedTime : scaled;
        public static float unscaledTime => unscaled;
        /// <summary>
        /// Unlike Unity's wall-clock values, realtimeSinceStartup and unscaledTime here move only
        /// when the host calls Advance.
        /// </summary>
        public static float realtimeSinceStartup => unscaled;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameDelta = dt;
            scaled += dt * timeScale;
            unscaled += dt;
            smoothDeltaTime = frameCount == 0 ? dt : Mathf.Lerp(smoothDeltaTime, dt, 0.2f);
            frameCount++;
        }
        internal static void ResetClock()
        {
            frameDelta = scaled = unscaled = smoothDeltaTime = fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every message logged, for a host that wants to read them back.</summary>
        public static event Action<string, LogType> logged;
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            lock (typeof(Debug)) { (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text); }
            logged?.Invoke(text, type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        /// <summary>
        /// The context object is ignored. Unity uses it to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
        /// <summary>
        /// This stub draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadMinus = 269, KeypadPlus = 270, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    /// <summary>Keys, buttons, axes and the mouse as the host sets them. A press is seen as
    /// "down" during the next frame, a release as "up" during the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static string Name(KeyCode key)
        {
            string n = key.ToString();
            if (n.StartsWith("JoystickButton")) return "joystick button " + n.Substring(14);
            if (n.EndsWith("Arrow")) return n.Substring(0, n.Length - 5).ToLowerInvariant();
            if (n == "KeypadPlus") return "[+]";
            if (n == "KeypadMinus") return "[-]";
            return n.ToLowerInvariant();
        }

        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => held.Contains(Name(key));
        public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => down.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains("button:" + name);
        /// <summary>
        /// Unity smooths keyboard axes and throws for an axis it does not know. Here the host's
        /// value is returned as set, and an unknown axis gives 0.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;

        // Host side.
        public static void Press(KeyCode key) => Press(Name(key));
        public static void Release(KeyCode key) => Release(Name(key));
        public static void PressButton(string name) => Press("button:" + name);
        public static void SetAxis(string name, float value) => axes[name] = Mathf.Clamp(value, -1f, 1f);
        /// <summary>Presses a key for the next frame only (down, held, then up).</summary>
        public static void Tap(KeyCode key) { Press(key); tapped.Add(Name(key)); }
        public static void TapButton(string name) { PressButton(name); tapped.Add("button:" + name); }
        static readonly HashSet<string> tapped = new HashSet<string>();
        static void Press(string name) { if (held.Add(name)) down.Add(name); }
        static void Release(string name) { if (held.Remove(name)) up.Add(name); }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            foreach (string t in tapped) Release(t);
            tapped.Clear();
        }
        internal static void ResetAll() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); tapped.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Display
    {
        public static Display[] displays { get; set; } = { new Display() };
        public int systemWidth { get; set; } = 1920;
        public int systemHeight { get; set; } = 1080;
        public bool active { get; private set; }
        public void Activate(int width, int height, int refreshRate) { active = true; systemWidth = width; systemHeight = height; }
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => Environment.MachineName.GetHashCode().ToString("x8");
    }

    public static class JsonUtility
    {
        // Unity's field rules: public or [SerializeField] instance fields, no properties.
        class Fields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var list = new List<MemberInfo>();
                for (Type b = t; b != null && b != typeof(object) && b != typeof(Object); b = b.BaseType)
                    list.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                            && f.FieldType != typeof(DateTime) && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>))));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Fields(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore,
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float min) { this.min = min; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { internal readonly Type[] types; public RequireComponent(params Type[] types) { this.types = types; } }
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => Engine.SceneName(buildIndex);
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        /// <summary>
        /// The mode is ignored, so an Additive load is requested the same way as a Single one.
        /// Unity would add the scene to those already loaded.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = Engine.SceneIndex(sceneName);
            if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            else Engine.RequestLoad(index);
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        /// <summary>
        /// Unity's XRSettings.enabled is false when no XR device is loaded. This stub starts at
        /// true.
        /// </summary>
        public static bool enabled { get; set; } = true;
    }
}
