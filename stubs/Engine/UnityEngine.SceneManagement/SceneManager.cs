// Stand-in for the Unity engine: scenes (builders registered by the host, single/additive loads, async operations).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> _completed;
        internal Action _action;
        internal Func<bool> _ready;
        internal bool isDone { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }
        internal void Track(System.Threading.Tasks.Task task)
        {
            _action = () => { };
            _ready = () => task.IsCompleted;
            SceneManagement.SceneManager.AddPending(this);
        }
        internal void Complete()
        {
            _action();
            isDone = true;
            _completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public int handle;
        public bool loaded = true;
    }

    public struct Scene
    {
        internal SceneData _data;
        internal Scene(SceneData data) { _data = data; }
        public string name => _data?.name;
        public bool isLoaded => _data != null && _data.loaded;
        public static bool operator ==(Scene a, Scene b) => a._data == b._data;
        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
        public override bool Equals(object o) => o is Scene s && s._data == _data;
        public override int GetHashCode() => _data?.handle ?? 0;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<SceneData> _loaded = new List<SceneData>();
        static readonly List<AsyncOperation> _pending = new List<AsyncOperation>();
        static SceneData _active, _building, _dontDestroy;
        static int _handles, _loading;

        internal static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void RegisterScene(string name, Action build) => _builders[name] = build;

        internal static SceneData TargetScene => _building ?? Active;
        static SceneData Active
        {
            get
            {
                if (_active == null) { _active = new SceneData { name = "", handle = ++_handles }; _loaded.Add(_active); }
                return _active;
            }
        }

        public static int sceneCount { get { _ = Active; return _loaded.Count; } }
        public static Scene GetSceneAt(int index) { _ = Active; return new Scene(_loaded[index]); }
        public static Scene GetActiveScene() => new Scene(Active);
        public static Scene GetSceneByName(string name) { _ = Active; return new Scene(_loaded.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!_builders.ContainsKey(sceneName)) { NotFound(sceneName); return; }
            // Outside an engine step and outside another load, the scene is built at once here;
            // Unity's LoadScene always completes on the next frame.
            if (EngineLoop.InStep || _loading > 0) _pending.Add(new AsyncOperation { _action = () => Load(sceneName, mode) });
            else Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!_builders.ContainsKey(sceneName)) { NotFound(sceneName); return null; }
            var op = new AsyncOperation { _action = () => Load(sceneName, mode) };
            _pending.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var s = _loaded.FirstOrDefault(x => x.name == sceneName);
            if (s == null) return null;
            // The only loaded scene can be unloaded here, after which an empty, unnamed scene
            // becomes active; Unity refuses to unload the last loaded scene.
            var op = new AsyncOperation { _action = () => Unload(s) };
            _pending.Add(op);
            return op;
        }

        static void NotFound(string sceneName) =>
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");

        internal static void AddPending(AsyncOperation op) => _pending.Add(op);

        internal static void ProcessPending()
        {
            foreach (var op in _pending.ToArray())
            {
                if (op._ready != null && !op._ready()) continue;
                _pending.Remove(op);
                op.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.EnsureStarted();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in _loaded) s.loaded = false;
                EngineLoop.DestroyRoots(EngineLoop.Objects.Where(g => g._live && g._scene != _dontDestroy && g.transform.parent == null).ToList());
                _loaded.Clear();
                _active = null;
            }
            var scene = new SceneData { name = sceneName, handle = ++_handles };
            _loaded.Add(scene);
            if (_active == null) _active = scene;
            var previous = _building;
            _building = scene;
            _loading++;
            try
            {
                EngineLoop.BeginDefer();
                try { _builders[sceneName](); }
                finally { _building = previous; EngineLoop.EndDefer(); }
                sceneLoaded?.Invoke(new Scene(scene), mode);
                EngineLoop.AfterSceneLoadInit();
            }
            finally { _loading--; }
            EngineLoop.Compact();
        }

        static void Unload(SceneData s)
        {
            s.loaded = false;
            EngineLoop.DestroyRoots(EngineLoop.Objects.Where(g => g._live && g._scene == s && g.transform.parent == null).ToList());
            _loaded.Remove(s);
            if (_active == s) _active = _loaded.FirstOrDefault();
        }

        internal static void MoveToDontDestroy(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null || !g._live) return;
            _dontDestroy ??= new SceneData { name = "DontDestroyOnLoad", handle = ++_handles };
            g.transform.root.gameObject.SetScene(_dontDestroy);
        }

        internal static void ResetState()
        {
            foreach (var s in _loaded) s.loaded = false;
            _loaded.Clear(); _pending.Clear();
            _active = _building = _dontDestroy = null;
            _loading = 0;
        }
    }
}
