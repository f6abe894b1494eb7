// Stand-in for the Unity engine: the frame loop (messages by reflection, coroutines, Time, destroys),
// Resources and SceneManager with the host-only registries. A stand-in, not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host-only entry points of the engine stand-in.</summary>
    public static class EngineLoop
    {
        /// <summary>Fresh engine state: destroys every object, clears registries, prefs, input, labels and time.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Engine.gameObjects.ToArray())
                if (!g.destroyed && g.transform.p == null) Engine.DestroyNow(g);
            foreach (GameObject g in Engine.gameObjects.ToArray()) Engine.DestroyNow(g);
            Engine.gameObjects.Clear(); Engine.components.Clear(); Engine.behaviours.Clear();
            Engine.colliders.Clear(); Engine.bodies.Clear(); Engine.pendingStart.Clear();
            Engine.coroutines.Clear(); Engine.destroyQueue.Clear();
            Physics.pairs.Clear();
            Resources.registry.Clear();
            SceneManagement.SceneManager.Clear();
            PlayerPrefs.DeleteAll();
            Input.Clear();
            GUI.Clear();
            Time.Clear();
        }

        /// <summary>One frame of that many unscaled seconds.</summary>
        public static void Step(float seconds)
        {
            Time.BeginFrame(seconds);
            Input.BeginFrame();
            SceneManagement.SceneManager.RunPending();
            Engine.RunStarts();
            while (Time.NextFixedStep())
            {
                Engine.RunStarts();
                Engine.Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.inFixed = false;
            Engine.RunStarts();
            Engine.Broadcast("Update");
            Engine.RunCoroutines();
            Engine.Broadcast("LateUpdate");
            GUI.Clear();
            Engine.Broadcast("OnGUI");
            GUI.EndFrame();
            Engine.RunDestroys();
            Engine.Compact();
        }

        /// <summary>A GameObject that is an asset (not in the scene): no messages, not found, survives loads.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, false) { asset = true };
            foreach (Type t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) go.AddComponent(t);
            return go;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static bool NeedsRect(Type t) => t.Namespace == "UnityEngine.UI" || t == typeof(Canvas);

        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) colliders.Add(col);
            if (c is Rigidbody rb) bodies.Add(rb);
        }

        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject g in gameObjects.ToArray()) if (g.IsLive) yield return g;
                yield break;
            }
            foreach (Component c in components.ToArray())
                if (!c.destroyed && type.IsInstanceOfType(c) && c.go.IsLive) yield return c;
        }

        // ---- messages ----
        /// <summary>A message method: no parameter, or one that takes argType (null: none allowed).</summary>
        internal static MethodInfo Method(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo zero = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && zero == null && one == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) zero = m;
                    else if (ps.Length == 1 && argType != null && (ps[0].ParameterType.IsAssignableFrom(argType) || argType == typeof(object))) one = m;
                }
            return methods[key] = one ?? zero;
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = Method(mb.GetType(), name, withArg ? arg?.GetType() ?? typeof(object) : null);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && !mb.destroyed && mb.go.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        internal static void Broadcast(string name)
        {
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.onEnabled && mb.started && !mb.destroyed) Send(mb, name);
            }
        }

        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.onEnabled) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        // ---- activation ----
        internal static void Sync(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || mb.go == null) return;
            bool live = mb.go.IsLive;
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed) return;
                live = mb.go.IsLive;
            }
            bool want = live && mb.enabled && mb.awoken;
            if (want && !mb.onEnabled)
            {
                mb.onEnabled = true;
                if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
                Send(mb, "OnEnable");
            }
            else if (!want && mb.onEnabled)
            {
                mb.onEnabled = false;
                if (!live) foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
                Send(mb, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) Sync(c);
            foreach (Transform t in go.transform.children.ToArray()) SyncTree(t.go);
        }

        // ---- destroy ----
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Gather(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { mb.awoken = false; Send(mb, "OnDestroy"); }
                if (go.transform.p != null) go.transform.p.children.Remove(go.transform);
                go.transform.p = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) { mb.awoken = false; Send(mb, "OnDestroy"); }
                }
                c.go?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }
        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform t in g.transform.children) Gather(t.go, all);
        }

        internal static void RunDestroys()
        {
            float now = Time.time;
            var due = destroyQueue.FindAll(d => d.time <= now);
            destroyQueue.RemoveAll(d => d.time <= now);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void Compact()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine { owner = owner, routine = routine };
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        internal static void RunCoroutines()
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                Coroutine co = coroutines[i];
                if (co.done || co.lastFrame == Time.frameCount) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Advance(co);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        internal void Finish() => done = true;
    }

    public static class Time
    {
        static double t, ft;
        static float dt, udt;
        internal static bool inFixed;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)(inFixed ? ft : t);
        public static int frameCount { get; private set; }

        internal static void Clear()
        {
            t = ft = 0; dt = udt = 0; frameCount = 0; inFixed = false;
            fixedDeltaTime = 0.02f; timeScale = 1f;
        }
        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            // Unlike Unity, which caps deltaTime at Time.maximumDeltaTime, the whole step becomes
            // this frame's deltaTime, and NextFixedStep then runs as many fixed steps as fit in
            // it.
            udt = seconds; dt = seconds * timeScale;
            t += dt;
        }
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || ft + fixedDeltaTime > t + 1e-6) return false;
            ft += fixedDeltaTime;
            inFixed = true;
            return true;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        /// <summary>Host-only: makes an asset loadable at that path.</summary>
        public static void Register(string path, Object asset) => registry[path] = asset;
        public static Object Load(string path) => registry.TryGetValue(path, out Object o) && o ? o : null;
        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            if (o == null || type.IsInstanceOfType(o)) return o;
            return o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(int index, AsyncOperation op)> pending = new List<(int, AsyncOperation)>();

        /// <summary>Host-only: the action that builds the scene of that build index.</summary>
        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>Loads at once: destroys what isn't kept, then builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!scenes.TryGetValue(sceneBuildIndex, out Action build))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: not registered.");
                return;
            }
            // Unity loads a scene passed to LoadScene on the next frame, while this stub destroys
            // the old root objects and builds the new scene at once, inside the call.
            foreach (GameObject g in Engine.gameObjects.ToArray())
                if (!g.destroyed && g.transform.p == null && !g.asset && !g.kept) Engine.DestroyNow(g);
            build();
        }
        /// <summary>Loads on the next frame; the operation is then done.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            pending.Add((sceneBuildIndex, op));
            return op;
        }

        internal static void RunPending()
        {
            foreach (var p in pending.ToArray())
            {
                pending.Remove(p);
                LoadScene(p.index);
                p.op.Finish();
            }
        }
        internal static void Clear() { scenes.Clear(); pending.Clear(); }
    }
}
