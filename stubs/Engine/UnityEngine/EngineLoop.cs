// Stand-in for the Unity engine: the frame loop (lifecycle messages, coroutines, Invoke, Time, end-of-frame destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Any value is accepted here, whereas Unity rejects a timeScale outside 0 to 100 with an
        /// error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// unscaledDeltaTime is internal in this stub, while Unity exposes it as a public property
        /// that scripts can read.
        /// </summary>
        internal static float unscaledDeltaTime { get; set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// fixedDeltaTime can only be read and set internally here, whereas in Unity it is a public
        /// property that scripts can change.
        /// </summary>
        internal static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// realtimeSinceStartup grows only by the delta passed to Step, so it does not follow
        /// wall-clock time as Unity's does, and it is not public here.
        /// </summary>
        internal static float realtimeSinceStartup { get; set; }
        internal static void Reset()
        {
            deltaTime = time = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; frameCount = 0;
        }
    }

    public static class EngineLoop
    {
        public static event Action OnReset;
        public static event Action OnFrameEnd;
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        static MonoBehaviour[] _sorted;
        static int _defer, _stepDepth;
        static bool _started, _afterSceneLoadDone, _quitFired, _dirty;
        static float _fixedAcc;

        internal static bool InStep => _stepDepth > 0;

        public static void Step(float deltaSeconds)
        {
            EnsureStarted();
            AfterSceneLoadInit();
            _stepDepth++;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = deltaSeconds;
                Time.unscaledTime += deltaSeconds;
                Time.realtimeSinceStartup += deltaSeconds;
                Time.deltaTime = Math.Min(deltaSeconds, Time.maximumDeltaTime) * Time.timeScale;
                Time.time += Time.deltaTime;
                RunStarts();
                float frameDelta = Time.deltaTime;
                _fixedAcc = Math.Min(_fixedAcc + frameDelta, Time.maximumDeltaTime + Time.fixedDeltaTime);
                while (Time.fixedDeltaTime > 0f && _fixedAcc >= Time.fixedDeltaTime)
                {
                    _fixedAcc -= Time.fixedDeltaTime;
                    // Inside the fixed loop only deltaTime switches to the fixed step, and
                    // Time.time keeps the frame's value, whereas Unity's Time.time inside
                    // FixedUpdate reports the fixed time.
                    Time.deltaTime = Time.fixedDeltaTime;
                    foreach (var b in Sorted()) if (b._on && b._started) Call(b, "FixedUpdate");
                }
                Time.deltaTime = frameDelta;
                foreach (var b in Sorted()) if (b._on && b._started) Call(b, "Update");
                RunInvokes();
                RunCoroutines();
                foreach (var b in Sorted()) if (b._on && b._started) Call(b, "LateUpdate");
                EngineSystems.Step();
                OnFrameEnd?.Invoke();
                ProcessDestroys();
                SceneManager.ProcessPending();
                Compact();
            }
            finally { _stepDepth--; }
        }

        public static void Run(float dt = 1f / 60f)
        {
            var sw = Stopwatch.StartNew();
            while (!QuitRequested)
            {
                var t0 = sw.Elapsed.TotalSeconds;
                Step(dt);
                var rest = dt - (sw.Elapsed.TotalSeconds - t0);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            FireQuitting();
        }

        public static void Reset()
        {
            if (_started) FireQuitting();
            DestroyRoots(Objects.Where(g => g._live && g.transform._parent == null).ToList());
            foreach (var g in Objects.ToArray()) if (g._live) DestroyNow(g);
            Objects.Clear(); Behaviours.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroyQueue.Clear(); _pendingAwake.Clear();
            _sorted = null; _defer = 0; _fixedAcc = 0f; _started = _afterSceneLoadDone = _quitFired = false;
            QuitRequested = false;
            Time.Reset();
            SceneManager.ResetState();
            Application.ResetState();
            Debug.unityLogger.filterLogType = LogType.Log;
            PlayerPrefs.ResetCache();
            Resources.ResetCache();
            OnReset?.Invoke();
        }

        static void FireQuitting()
        {
            if (_quitFired) return;
            _quitFired = true;
            Application.FireQuitting();
        }

        internal static void EnsureStarted()
        {
            if (_started) return;
            _started = true;
            foreach (var t in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad }) RunInitMethods(t);
        }

        internal static void AfterSceneLoadInit()
        {
            if (_afterSceneLoadDone) return;
            _afterSceneLoadDone = true;
            RunInitMethods(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static List<MethodInfo> _initMethods;
        static void RunInitMethods(RuntimeInitializeLoadType type)
        {
            if (_initMethods == null)
            {
                var engine = typeof(Object).Assembly;
                var seen = new HashSet<Assembly>();
                var todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                var asms = new List<Assembly>();
                while (todo.Count > 0)
                {
                    var a = todo.Dequeue();
                    if (!seen.Add(a) || a.IsDynamic) continue;
                    var refs = a.GetReferencedAssemblies();
                    if (a != engine && !refs.Any(r => r.Name == engine.GetName().Name)) continue;
                    asms.Add(a);
                    foreach (var r in refs) { try { todo.Enqueue(Assembly.Load(r)); } catch { } }
                }
                _initMethods = new List<MethodInfo>();
                foreach (var a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null && m.GetParameters().Length == 0) _initMethods.Add(m);
                }
            }
            foreach (var m in _initMethods)
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == type)
                {
                    try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
        }

        // ---- lifecycle ----
        internal static int Order(Type t)
        {
            if (!_orders.TryGetValue(t, out var o))
                _orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(false)?.order ?? 0;
            return o;
        }

        static MonoBehaviour[] Sorted()
        {
            if (_sorted == null)
                _sorted = Behaviours.Where(b => !b._destroyed).OrderBy(b => Order(b.GetType())).ThenBy(b => b._id).ToArray();
            return _sorted;
        }

        internal static void AddBehaviour(MonoBehaviour b) { Behaviours.Add(b); _sorted = null; }

        internal static void BeginDefer() => _defer++;

        internal static void EndDefer()
        {
            if (--_defer > 0) return;
            var list = _pendingAwake.OrderBy(b => Order(b.GetType())).ThenBy(b => b._id).ToList();
            _pendingAwake.Clear();
            foreach (var b in list) ComeAlive(b);
        }

        internal static void ComeAlive(MonoBehaviour b)
        {
            if (b._awoken || b._destroyed || !b.gameObject._live || !b.gameObject.activeInHierarchy) return;
            if (_defer > 0) { if (!_pendingAwake.Contains(b)) _pendingAwake.Add(b); return; }
            b._awoken = true;
            Call(b, "Awake");
            UpdateEnabled(b);
        }

        internal static void UpdateEnabled(MonoBehaviour b)
        {
            bool on = b._awoken && b._enabled && !b._destroyed && b.gameObject._live && b.gameObject.activeInHierarchy;
            if (on == b._on) return;
            b._on = on;
            Call(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void ActivationChanged(GameObject g)
        {
            foreach (var c in g._components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b._destroyed) continue;
                if (!b._awoken) ComeAlive(b);
                else
                {
                    UpdateEnabled(b);
                    if (!g.activeInHierarchy) StopCoroutines(b, null);
                }
            }
            foreach (var t in g.transform._children.ToArray()) if (t.gameObject._activeSelf) ActivationChanged(t.gameObject);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in Sorted())
                {
                    if (!b._on || b._started) continue;
                    b._started = true;
                    any = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethod);
            return _methods[(type, name)] = m;
        }

        internal static object Call(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t) => _destroyQueue.Add((o, t > 0f ? Time.time + t : float.NegativeInfinity));
        internal static bool IsDestroyDue(Object o) => _destroyQueue.Exists(d => d.at <= Time.time && (d.obj == o || (o is Component c && d.obj == c.gameObject)));

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = _destroyQueue.Where(d => d.at <= Time.time).ToList();
                if (due.Count == 0) return;
                _destroyQueue.RemoveAll(d => d.at <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o._destroyed) return;
            if (o is GameObject g) DestroyGameObject(g);
            else if (o is Component c) DestroyComponent(c);
            else
            {
                if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
                o._destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject g) => DestroyRoots(new List<GameObject> { g });

        /// <summary>Destroys objects together, as a scene unload does: every OnDestroy runs before any of them is gone.</summary>
        internal static void DestroyRoots(List<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (var g in roots)
            {
                var p = g.transform._parent;
                if (p != null) { p._children.Remove(g.transform); g.transform._parent = null; }
                Collect(g, all);
            }
            var bs = all.SelectMany(x => x._components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in bs) if (b._on) { b._on = false; Call(b, "OnDisable"); }
            foreach (var b in bs) { StopCoroutines(b, null); CancelInvokes(b, null); if (b._awoken && b.gameObject._live) Call(b, "OnDestroy"); }
            foreach (var x in all)
            {
                x._destroyed = true;
                x._live = false;
                foreach (var c in x._components) c._destroyed = true;
            }
            _dirty = true; _sorted = null;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var t in g.transform._children) Collect(t.gameObject, all);
        }

        static void DestroyComponent(Component c)
        {
            // Destroying a Transform is silently ignored here, while Unity logs an error for it.
            if (c is Transform) return;
            if (c is MonoBehaviour b)
            {
                if (b._on) { b._on = false; Call(b, "OnDisable"); }
                StopCoroutines(b, null); CancelInvokes(b, null);
                if (b._awoken && b.gameObject._live) Call(b, "OnDestroy");
                _dirty = true; _sorted = null;
            }
            c._destroyed = true;
            c.gameObject._components.Remove(c);
        }

        internal static void Compact()
        {
            if (!_dirty) return;
            _dirty = false;
            Objects.RemoveAll(g => !g._live);
            Behaviours.RemoveAll(b => b._destroyed || !b.gameObject._live);
            _coroutines.RemoveAll(c => c._done);
            _invokes.RemoveAll(i => i.done);
            _sorted = null;
        }

        internal static void MarkDirty() { _dirty = true; _sorted = null; }

        // ---- find ----
        internal static IEnumerable<Object> FindAll(Type t, bool includeInactive)
        {
            foreach (var g in Objects.ToArray())
            {
                if (!g._live || (!includeInactive && !g.activeInHierarchy)) continue;
                if (t.IsAssignableFrom(typeof(GameObject))) yield return g;
                foreach (var c in g._components) if (t.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject._live || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in _coroutines) if (c._owner == (object)owner && (match == null || match(c))) { c._done = true; _dirty = true; }
        }

        static void Advance(Coroutine co)
        {
            while (!co._done && co._stack.Count > 0)
            {
                var e = co._stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (!moved) { co._stack.Pop(); continue; }
                var y = e.Current;
                co._readyFrame = Time.frameCount + 1;
                co._wait = y;
                switch (y)
                {
                    case null: co._kind = 0; return;
                    case WaitForSeconds w: co._kind = 1; co._until = Time.time + w._seconds; return;
                    case Coroutine _: case AsyncOperation _: co._kind = 2; return;
                    case IEnumerator n: co._stack.Push(n); continue;
                    // Any other yielded object, such as WaitForEndOfFrame or WaitForFixedUpdate,
                    // only waits for the next frame here, like null, whereas Unity resumes those
                    // at the end of the current frame or after the next physics step.
                    default: co._kind = 0; return;
                }
            }
            co._done = true;
            _dirty = true;
            foreach (var w in _coroutines.ToArray()) if (!w._done && w._wait == co && w._kind == 2) Advance(w);
        }

        static void RunCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done) continue;
                if (co._owner._destroyed || !co._owner.gameObject._live) { co._done = true; _dirty = true; continue; }
                if (Time.frameCount < co._readyFrame) continue;
                bool ready = co._kind switch
                {
                    0 => true,
                    1 => Time.time >= co._until,
                    _ => co._wait is Coroutine c ? c._done : ((AsyncOperation)co._wait).isDone,
                };
                if (ready) Advance(co);
            }
        }

        // ---- invoke ----
        class InvokeEntry { public MonoBehaviour b; public string name; public float at, repeat; public bool done; }

        internal static void AddInvoke(MonoBehaviour b, string name, float time, float repeat) =>
            _invokes.Add(new InvokeEntry { b = b, name = name, at = Time.time + time, repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour b, string name)
        {
            foreach (var i in _invokes) if (i.b == (object)b && (name == null || i.name == name)) { i.done = true; _dirty = true; }
        }

        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (i.done || Time.time < i.at) continue;
                if (i.b._destroyed) { i.done = true; _dirty = true; continue; }
                if (i.repeat > 0f) i.at += i.repeat; else { i.done = true; _dirty = true; }
                if (FindMethod(i.b.GetType(), i.name) == null) Debug.LogError($"Trying to Invoke method: {i.b.GetType().Name}.{i.name} couldn't be called.");
                else Call(i.b, i.name);
            }
        }
    }
}
