// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local/world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _lp = Vector3.zero, _ls = Vector3.one;
        Quaternion _lr = Quaternion.identity;

        protected Transform() { }

        internal void CopyLocal(Transform src) { _lp = src._lp; _lr = src._lr; _ls = src._ls; if (this is RectTransform r && src is RectTransform s) r.offsetMin = s.offsetMin; }

        internal void ReplaceWith(Transform t)
        {
            t._gameObject = _gameObject; t._parent = _parent; t.CopyLocal(this);
            t._children.AddRange(_children);
            foreach (var c in _children) c._parent = t;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = t;
            _gameObject._components[_gameObject._components.IndexOf(this)] = t;
            _gameObject._transform = t;
            _destroyed = true;
        }

        internal void AttachTo(Transform p)
        {
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)_parent) return;
            var g = gameObject;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = g.activeInHierarchy;
            AttachTo(p);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                _ls = p == null ? scale : Div(scale, p.lossyScale);
            }
            var pg = p?.gameObject;
            if (pg != null && pg._isPrefab && !g._isPrefab) g.SetPrefab();
            else if (g._live && pg != null && pg._live && g._scene != pg._scene) g.SetScene(pg._scene);
            if (g._live && wasActive != g.activeInHierarchy) EngineLoop.ActivationChanged(g);
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Quaternion localRotation { get => _lr; set => _lr = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Vector3 position
        {
            get => _parent == null ? _lp : _parent.TransformPoint(_lp);
            set => _lp = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _lr : _parent.rotation * _lr;
            set => _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => _lr.eulerAngles; set => _lr = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);
        internal bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == (object)p) return true; return false; }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(System.Math.Max(0, System.Math.Min(index, _parent._children.Count)), this);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t._children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// TransformPoint, InverseTransformPoint and TransformDirection are internal here, so code
        /// outside this assembly cannot call them; in Unity all three are public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var q = _lp + _lr * Vector3.Scale(_ls, p);
            return _parent == null ? q : _parent.TransformPoint(q);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(_lr) * (q - _lp), _ls);
        }
        internal Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) _lr = _lr * q; else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
    }

    /// <summary>
    /// Carries only offsetMin, which CopyLocal copies. Unity's RectTransform also has anchors,
    /// pivot, sizeDelta, anchoredPosition and offsetMax, so no layout is computed here.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
    }
}
