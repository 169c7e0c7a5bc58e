// Stand-in for the Unity engine's player loop: the host side that Unity itself would be. A host
// (the example program or a test) registers scenes by build index, loads one and runs frames:
// Start of new behaviours, FixedUpdate at the fixed step with trigger checks, Update, coroutines,
// LateUpdate, end-of-frame destroys, Application.Quit and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Phase { Fixed, Update, EndOfFrame }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<GameObject> built = new List<GameObject>();
        internal static bool building, quitRequested, quitCancelled;
        static int sceneToLoad = -1;
        static float fixedAccumulator;
        static readonly Stopwatch clock = new Stopwatch();

        /// <summary>True while the loop runs; false once Application.Quit went through.</summary>
        public static bool Running { get; private set; } = true;
        internal static int activeScene = -1;

        /// <summary>Registers a scene under the next build index and returns that index.</summary>
        public static int RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
            return scenes.Count - 1;
        }
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Key == name);
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].Key : "";
        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
            sceneToLoad = index;
        }

        /// <summary>Loads a registered scene now: the old scene's objects go (but those kept by
        /// DontDestroyOnLoad), the scene is built, then its objects wake (Awake, OnEnable).</summary>
        public static void LoadScene(int index)
        {
            sceneToLoad = -1;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.persistent).ToList()) DestroyNow(go);
            activeScene = index;
            building = true;
            built.Clear();
            try { scenes[index].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            foreach (GameObject go in built.ToList())
                if (!go.destroyed && go.activeInHierarchy) ActivateSelf(go);
            built.Clear();
        }

        /// <summary>Removes every object, scene, coroutine, input and time state (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); assets.Clear(); pendingDestroy.Clear(); delayedDestroy.Clear(); coroutines.Clear(); scenes.Clear();
            building = quitRequested = quitCancelled = false;
            sceneToLoad = activeScene = -1;
            fixedAccumulator = 0f;
            Running = true;
            Time.ResetClock();
            Input.ResetAll();
        }

        /// <summary>Runs frames of a fixed duration (tests and tries).</summary>
        public static void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames && Running; i++) Frame(deltaTime);
        }

        /// <summary>Runs frames until the predicate holds or maxSeconds of game time passed.</summary>
        public static bool StepUntil(Func<bool> predicate, float maxSeconds = 10f, float deltaTime = 1f / 60f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!predicate())
            {
                if (!Running || Time.unscaledTime >= end) return false;
                Frame(deltaTime);
            }
            return true;
        }

        /// <summary>Runs the loop in real time until Application.Quit goes through.</summary>
        public static void Run(Action beforeFrame = null)
        {
            clock.Restart();
            double last = 0;
            while (Running)
            {
                Thread.Sleep(15);
                beforeFrame?.Invoke();
                double now = clock.Elapsed.TotalSeconds;
                // Frame time is capped at 0.1 s here, and frames follow a fixed 15 ms sleep; Unity
                // instead caps Time.deltaTime at Time.maximumDeltaTime, a third of a second by
                // default.
                Frame((float)Math.Min(now - last, 0.1));
                last = now;
            }
        }

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            foreach (Behaviour b in Behaviours())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; CallStart(b); }
            fixedAccumulator += Time.deltaTime;
            // Nothing bounds how many fixed steps one frame catches up on, so Step with a large
            // deltaTime runs every step the accumulator holds; Unity limits this catch-up through
            // Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");
                Time.inFixedStep = false;
                Physics.CheckTriggers();
                Resume(Phase.Fixed);
            }
            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            Resume(Phase.Update);
            foreach (var d in delayedDestroy.Where(d => d.Key <= Time.time).ToList()) { delayedDestroy.Remove(d); pendingDestroy.Add(d.Value); }
            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            Resume(Phase.EndOfFrame);
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
            if (quitRequested)
            {
                quitRequested = quitCancelled = false;
                foreach (Behaviour b in Behaviours()) if (b.gameObject.activeInHierarchy) Call(b, "OnApplicationQuit");
                if (!quitCancelled) { Running = false; return; }
            }
            if (sceneToLoad >= 0) LoadScene(sceneToLoad);
        }

        static void Resume(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (phase == Phase.Update && co.stepFrame == Time.frameCount && !(co.waitingFor is Coroutine)) continue;
                if (!co.Waiting(phase)) co.Step();
                if (co.done) coroutines.Remove(co);
            }
        }

        internal static List<Behaviour> Behaviours() =>
            objects.Where(g => !g.destroyed).SelectMany(g => g.components).OfType<Behaviour>().ToList();

        static void CallStart(Behaviour b)
        {
            MethodInfo m = FindMethod(b.GetType(), "Start", 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return methods[key] = found;
        }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged.</summary>
        internal static void Call(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Activate(GameObject go)
        {
            if (building) { if (!built.Contains(go)) built.Add(go); return; }
            if (!objects.Contains(go) || !go.activeInHierarchy) return;
            ActivateSelf(go);
            foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.active) Activate(child.gameObject);
        }

        static void ActivateSelf(GameObject go)
        {
            go.awake = true;
            foreach (Component c in go.components.ToList()) if (!c.destroyed) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && !b.onEnableCalled) Enable(b);
        }

        internal static void Enable(Behaviour b) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        internal static void Disable(Behaviour b) { if (!b.onEnableCalled) return; b.onEnableCalled = false; Call(b, "OnDisable"); }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList()) if (c is Behaviour b && b.enabled) Disable(b);
            foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Component c in go.components.ToList()) if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
                foreach (Component c in go.components) c.destroyed = true;
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is Behaviour b) { if (b.enabled && c.gameObject.activeInHierarchy) Disable(b); if (b.awoken) Call(b, "OnDestroy"); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else { obj.destroyed = true; assets.Remove(obj); Call(obj, "OnDestroy"); }
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                assets.Add(copy);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneObjects(source, map);
            foreach (var pair in map.ToList()) if (!(pair.Key is GameObject) && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            foreach (GameObject go in map.Values.OfType<GameObject>()) objects.Add(go);
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.parentTransform = parent;
                parent.children.Add(rt);
                if (worldPositionStays) { rt.position = source.transform.position; rt.rotation = source.transform.rotation; }
            }
            place?.Invoke(rt);
            Activate(root);
            return map[original];
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { active = source.active, tag = source.tag };
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform r)
            { r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; }
            map[st] = t;
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneObjects(child.gameObject, map);
                cc.transform.parentTransform = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>As Unity's serializer does for a new component or asset: serialized fields of
        /// the project's types left null get an empty string, list, array or serializable object.</summary>
        internal static void InitSerialized(object target, int depth = 0)
        {
            // Nested serializable objects are filled in only to seven levels here (depths 0 to 6),
            // whereas Unity's serializer stops at a depth limit of 10.
            if (depth > 6) return;
            for (Type t = target.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsGenericTypeDefinition
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        if (ft.Assembly != engineAssembly) InitSerialized(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (!engine && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, engine, out object value)) f.SetValue(to, value);
                }
            }
        }

        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, bool engine, out object result)
        {
            result = value;
            if (value == null) return !typeof(Delegate).IsAssignableFrom(type);
            if (value is Delegate) return false;
            if (value is Object o) { if (map.TryGetValue(o, out Object mapped)) result = mapped; return true; }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
            if (value is Array array)
            {
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++) if (CopyValue(array.GetValue(i), et, map, engine, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et)) return false;
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, et, map, engine, out object e) ? e : null);
                result = copy;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                && (vt.Assembly == engineAssembly || !vt.IsGenericType))
            {
                object copy = Activator.CreateInstance(vt, true);
                CopyFields(value, copy, map);
                result = copy;
                return true;
            }
            return engine;
        }
    }
}
