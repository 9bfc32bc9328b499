// Stand-in for the Unity engine: GameObject (components, activation, tags, find, prefabs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true, _live, _isPrefab;
        internal SceneData _scene;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }
        internal GameObject(string name, Type transformType, bool register)
        {
            this.name = name;
            _transform = (Transform)Activator.CreateInstance(transformType, true);
            _transform._gameObject = this;
            _components.Add(_transform);
            if (register) Register(this, null);
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name, typeof(Transform), false) { _isPrefab = true };

        internal static void Register(GameObject g, GameObject parent)
        {
            if (parent != null && parent._isPrefab) { g.SetPrefab(); return; }
            var scene = parent != null ? parent._scene : SceneManager.TargetScene;
            var all = new List<GameObject>();
            g.Walk(true, all);
            foreach (var x in all)
            {
                x._live = true; x._isPrefab = false; x._scene = scene;
                EngineLoop.Objects.Add(x);
                foreach (var b in x._components.OfType<MonoBehaviour>()) EngineLoop.AddBehaviour(b);
            }
            foreach (var x in all) foreach (var b in x._components.OfType<MonoBehaviour>().ToArray()) EngineLoop.ComeAlive(b);
        }

        internal void SetPrefab()
        {
            var all = new List<GameObject>();
            Walk(true, all);
            foreach (var x in all)
            {
                x._live = false; x._isPrefab = true; x._scene = null;
                foreach (var b in x._components.OfType<MonoBehaviour>()) b._on = false;
            }
            EngineLoop.MarkDirty();
        }

        internal void SetScene(SceneData s)
        {
            _scene = s;
            foreach (var t in _transform._children) t.gameObject.SetScene(s);
        }

        internal void Walk(bool includeInactive, List<GameObject> into)
        {
            if (!includeInactive && !activeInHierarchy) return;
            into.Add(this);
            foreach (var t in _transform._children) t.gameObject.Walk(includeInactive, into);
        }

        public GameObject gameObject => this;
        public Transform transform => _transform;
        public Scene scene => new Scene(_scene);
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            if (_live && before != activeInHierarchy) EngineLoop.ActivationChanged(this);
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform)) _transform.ReplaceWith(new RectTransform());
                return _transform;
            }
            foreach (var r in componentType.GetCustomAttributes<RequireComponent>(true))
                foreach (var rt in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour b && _live) { EngineLoop.AddBehaviour(b); EngineLoop.ComeAlive(b); }
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal void SendMessage(string methodName) { foreach (var b in GetComponents<MonoBehaviour>()) if (b._on) EngineLoop.Call(b, methodName); }

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() { foreach (var c in _components) if (c is T t) return t; return default; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        internal void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(_components.OfType<T>()); }

        List<GameObject> Tree(bool includeInactive) { var l = new List<GameObject>(); Walk(includeInactive, l); return l; }
        List<GameObject> Parents(bool includeInactive)
        {
            var l = new List<GameObject>();
            for (var t = _transform; t != null; t = t._parent) if (includeInactive || t.gameObject.activeInHierarchy) l.Add(t.gameObject);
            return l;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g._components.OfType<T>()).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g._components.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(false)); }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => Parents(includeInactive).SelectMany(g => g._components.OfType<T>()).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive) => Parents(includeInactive).SelectMany(g => g._components.OfType<T>()).ToArray();


        static IEnumerable<GameObject> Live() => EngineLoop.Objects.Where(g => g._live && g.activeInHierarchy).ToArray();

        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            var segs = parts.Where(p => p.Length > 0).ToArray();
            foreach (var g in Live())
            {
                if (g.name != segs[segs.Length - 1]) continue;
                var t = g._transform;
                bool ok = true;
                for (int i = segs.Length - 2; i >= 0 && ok; i--)
                {
                    t = t._parent;
                    ok = t != null && t.gameObject.name == segs[i];
                }
                if (ok && (!rooted || t._parent == null)) return g;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag only gives an empty array in this stub, while Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live().Where(g => g.tag == tag).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            // Only a MeshRenderer and a collider are added here, whereas Unity's primitives also
            // get a MeshFilter that holds the primitive's mesh.
            g.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Sphere) g.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) g.AddComponent<CapsuleCollider>();
            else g.AddComponent<MeshCollider>();
            return g;
        }
    }
}
