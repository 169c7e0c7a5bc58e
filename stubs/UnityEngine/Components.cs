// Stand-in for Unity's built-in components and assets (UnityEngine): camera, light, audio,
// renderers and materials, particles, animator, colliders with trigger checks, textures (real PNG
// through the BigGustave package), text assets, WWW for file URIs and gizmos. Rendering and audio
// keep their values and draw or play nothing. Only what the project's code calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public int targetDisplay { get; set; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>How many times Play was called (nothing is heard).</summary>
        public int playCount { get; private set; }
        /// <summary>
        /// Plays nothing; isPlaying stays true until Stop, whereas in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() => isPlaying = false;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { foreach (var kv in source.values) values[kv.Key] = kv.Value; }
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) ? (Vector4)v : default(Vector4);
        public void SetTextureScale(string name, Vector2 value) => values[name + "_ST.scale"] = value;
    }

    public class Renderer : Component
    {
        Material instance;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>As in Unity, the first read makes the renderer's own copy of its shared material.</summary>
        public Material material
        {
            get { if (instance == null) { instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial); sharedMaterial = instance; } return instance; }
            set { instance = value; sharedMaterial = value; }
        }
        /// <summary>
        /// A box of lossy scale at the position, ignoring rotation, unlike Unity, which bounds the
        /// rendered mesh.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        /// <summary>
        /// Matches only the exact name passed to Play; Unity's IsName also accepts the
        /// layer-qualified path, such as "Base Layer.Idle".
        /// </summary>
        public bool IsName(string name) => fullPathHash == name.GetHashCode();
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>The animator plays named states; a state's behaviours (given by the scene) get
    /// OnStateEnter when it is played. It enters its default state on its first update, and a
    /// state with a transition moves on to the next state after its exit time (seconds).</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        public readonly Dictionary<string, KeyValuePair<string, float>> transitions = new Dictionary<string, KeyValuePair<string, float>>();
        public string defaultState { get; set; }
        public string currentState { get; private set; }
        public float speed { get; set; } = 1f;
        float stateTime;
        void Update()
        {
            if (currentState == null) { if (defaultState != null) Play(defaultState); return; }
            stateTime += Time.deltaTime * speed;
            if (transitions.TryGetValue(currentState, out var next) && stateTime >= next.Value) Play(next.Key);
        }
        /// <summary>
        /// Exit and enter callbacks run at once inside Play, always with layer 0; in Unity, Play
        /// takes effect, and the callbacks run, on the animator's next update.
        /// </summary>
        public void Play(string stateName)
        {
            stateTime = 0f;
            if (currentState != null && stateBehaviours.TryGetValue(currentState, out var old))
                foreach (var b in old) b.OnStateExit(this, new AnimatorStateInfo { fullPathHash = currentState.GetHashCode() }, 0);
            currentState = stateName;
            if (stateBehaviours.TryGetValue(stateName, out var list))
                foreach (var b in list) b.OnStateEnter(this, new AnimatorStateInfo { fullPathHash = stateName.GetHashCode() }, 0);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Zero-size bounds for every collider but BoxCollider, unlike Unity, where each shape has
        /// its real extent.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>World-space axis-aligned bounds of the rotated, scaled box.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = transform.TransformPoint(center), max = min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)); max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Active() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();

        /// <summary>OnTriggerEnter once when two colliders, one a trigger, start to overlap.</summary>
        internal static void CheckTriggers()
        {
            List<Collider> all = Active();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && all[i].bounds.Intersects(all[j].bounds))
                        now.Add((all[i], all[j]));
            // Only OnTriggerEnter is sent, and no Rigidbody is needed; Unity also sends
            // OnTriggerStay and OnTriggerExit, and only when one collider has a Rigidbody.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            touching.Clear();
            touching.UnionWith(now);
        }
        static void Send((Collider a, Collider b) pair, string message)
        {
            // Disabled behaviours are skipped, unlike Unity, which sends trigger messages to
            // disabled MonoBehaviours too.
            foreach (Behaviour c in pair.a.gameObject.GetComponents<Behaviour>()) if (c.enabled && pair.b) Engine.Call(c, message, pair.b);
            foreach (Behaviour c in pair.b.gameObject.GetComponents<Behaviour>()) if (c.enabled && pair.a) Engine.Call(c, message, pair.a);
        }

        /// <summary>Colliders whose bounds the sphere swept along direction touches.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Active())
            {
                Bounds b = new Bounds(c.bounds.center, c.bounds.size + Vector3.one * (radius * 2f));
                // Samples points every max(radius, 0.05) units against an inflated box, where
                // Unity sweeps the sphere continuously.
                for (float d = 0f; d <= maxDistance; d += Mathf.Max(radius, 0.05f))
                    if (b.Contains(origin + dir * d)) { hits.Add(new RaycastHit { collider = c, point = origin + dir * d, distance = d }); break; }
            }
            return hits.ToArray();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object { public Texture2D texture { get; set; } }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); format_ = format; }
        readonly TextureFormat format_;
        public TextureFormat format => format_;

        public bool Resize(int w, int h) { width = w; height = h; pixels = Enumerable.Repeat(new Color(1f, 1f, 1f, 1f), w * h).ToArray(); return true; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>
        /// Out-of-range coordinates always clamp; Unity repeats or clamps according to the
        /// texture's wrap mode, which is Repeat by default.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        /// <summary>PNG bytes, rows from the top as the format has them (Unity's rows start at the bottom).</summary>
        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = GetPixel(x, height - 1 - y);
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, y);
                }
            using (var ms = new MemoryStream()) { builder.Save(ms); return ms.ToArray(); }
        }

        /// <summary>Replaces size and pixels with a PNG's; false when the data is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try { using (var ms = new MemoryStream(data)) png = Png.Open(ms); }
            catch (Exception) { return false; }
            // Reads only PNG, where Unity's LoadImage also takes JPG.
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }

    /// <summary>Loads a file:// URI (or a plain path) on a worker; a coroutine may yield it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] data;
        volatile bool finished;
        public WWW(string url)
        {
            this.url = url;
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                // Only local files are read; Unity's WWW also fetches over HTTP.
                try { data = File.ReadAllBytes(url.StartsWith("file:") ? new Uri(url).LocalPath : url); }
                catch (Exception e) { error = e.Message; }
                finished = true;
            });
        }
        public string url { get; }
        public bool isDone => finished;
        public override bool keepWaiting => !finished;
        public string error { get; private set; }
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (data == null || !t.LoadImage(data)) { t.Resize(8, 8); t.SetPixels(Enumerable.Repeat(Color.red, 64).ToArray()); }
                return t;
            }
        }
        public void Dispose() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}
