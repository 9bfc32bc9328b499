// Stand-in for the Unity engine: plain physics over world-space collider bounds (queries, layer masks, trigger events).
using System;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct LayerMask
    {
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Deconstruction", "Sector", "Panel", "Explosion", "Occlusion" };
        int _mask;
        public static implicit operator int(LayerMask m) => m._mask;
        public static implicit operator LayerMask(int i) => new LayerMask { _mask = i };
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(_names, name);
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        protected virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        public virtual Bounds bounds => BoxToWorld(LocalBox);
        protected Bounds BoxToWorld(Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        protected override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(center);
                float s = 0f;
                foreach (Vector3 a in new[] { Vector3.right, Vector3.up, Vector3.forward }) s = Mathf.Max(s, (transform.TransformPoint(center + a) - c).magnitude);
                return new Bounds(c, Vector3.one * (2f * radius * s));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        protected override Bounds LocalBox
        {
            get
            {
                Vector3 s = Vector3.one * (2f * radius);
                s[direction] = Mathf.Max(height, 2f * radius);
                return new Bounds(center, s);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        protected override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
    }

    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f, stepOffset = 0.3f;
        public Vector3 center;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        Vector3 _movedTo;
        bool _placed = true;
        protected override Bounds LocalBox => new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius));
        /// <summary>
        /// Moves the body by the full motion first, and only when motion.y is zero or less lifts it
        /// onto the highest collider top under it. Nothing stops it sideways or from above, and it
        /// never returns Sides or Above. Unity's CharacterController.Move sweeps the capsule and
        /// stops at any collider in the way.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Bounds s = bounds;
            // Placed (put where it is by something else than its own moves), it rises out of what it is sunk in, as the engine's overlap recovery does.
            _placed |= start != _movedTo;
            transform.position = start + motion;
            CollisionFlags collisionFlags = CollisionFlags.None;
            if (motion.y <= 0f)
            {
                Bounds b = bounds;
                float best = float.NegativeInfinity;
                foreach (Collider c in Physics.Active())
                {
                    if (c == this || c.isTrigger || c.transform.IsChildOf(transform)) continue;
                    Bounds o = c.bounds;
                    // Stood on: a top landed on, or stepped up on if at most stepOffset above the feet before the move; once placed, any top below the body's middle.
                    if (o.max.y > (_placed ? start.y + center.y : s.min.y + stepOffset) || o.max.y < b.min.y - 0.01f) continue;
                    if (o.min.x > b.max.x || o.max.x < b.min.x || o.min.z > b.max.z || o.max.z < b.min.z) continue;
                    best = Mathf.Max(best, o.max.y);
                }
                if (best > float.NegativeInfinity)
                {
                    transform.position += new Vector3(0f, best - b.min.y, 0f);
                    collisionFlags = CollisionFlags.Below;
                }
                _placed = false;
            }
            _movedTo = transform.position;
            isGrounded = collisionFlags == CollisionFlags.Below;
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        /// <summary>
        /// Changes velocity at once and ignores mass. Impulse and VelocityChange add force as it
        /// is, while Force and Acceleration add force times Time.fixedDeltaTime. In Unity, Force
        /// and Impulse are divided by the body's mass, and the change comes at the next physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force : force * Time.fixedDeltaTime;
        }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = -5, AllLayers = -1;

        internal static List<Collider> Active()
        {
            List<Collider> l = new List<Collider>();
            foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
                if (c != null && c.enabled && c.gameObject.activeInHierarchy && !EngineLoop.IsDestroyDue(c)) l.Add(c);
            return l;
        }

        /// <summary>
        /// UseGlobal lets triggers through here without reading any setting; in Unity it follows
        /// Physics.queriesHitTriggers, which is true unless changed.
        /// </summary>
        static bool Keep(Collider c, int mask, QueryTriggerInteraction q) =>
            (mask & (1 << c.gameObject.layer)) != 0 && (!c.isTrigger || q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal);

        /// <summary>
        /// Tests the ray against the collider's world-space axis-aligned bounds, not its shape, so
        /// a sphere or a rotated box is hit as its enclosing box; Unity tests the real collider
        /// shape.
        /// </summary>
        internal static bool HitCollider(Collider c, Ray ray, float maxDistance, float radius, out RaycastHit hit)
        {
            hit = default;
            Bounds b = c.bounds;
            if (radius > 0f) b.Expand(radius * 2f);
            Vector3 o = ray.origin, d = ray.direction, mn = b.min, mx = b.max;
            if (b.Contains(o)) return false;
            float tmin = 0f, tmax = float.PositiveInfinity; int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-12f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = MathF.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin > maxDistance) return false;
            Vector3 n = Vector3.zero; n[axis] = d[axis] > 0f ? -1f : 1f;
            hit = new RaycastHit { collider = c, distance = tmin, point = o + d * tmin - n * radius, normal = n };
            return true;
        }

        static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Active())
                if (Keep(c, mask, q) && HitCollider(c, ray, maxDistance, radius, out RaycastHit h)) hits.Add(h);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit) { hit = hits.Count > 0 ? hits[0] : default; return hits.Count > 0; }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            First(Cast(ray, 0f, maxDistance, layerMask, q), out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, 0f, maxDistance, layerMask, q).ToArray();
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask, q);

        /// <summary>
        /// Private here, so only OverlapSphereNonAlloc reaches it, whereas Unity's
        /// Physics.OverlapSphere is public; the distance is also measured to the bounds, not to the
        /// collider's shape as in Unity.
        /// </summary>
        static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> l = new List<Collider>();
            foreach (Collider c in Active()) if (Keep(c, layerMask, q) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) l.Add(c);
            return l.ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Collider[] all = OverlapSphere(position, radius, layerMask, q);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        static readonly HashSet<(Collider, Collider)> _overlaps = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void UpdateTriggers()
        {
            List<Collider> all = Active();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            Bounds[] b = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) b[i] = all[i].bounds;
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].isTrigger) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider t = all[i], o = all[j];
                    if (j == i || (o.isTrigger && j < i) || t.gameObject == o.gameObject || !b[i].Intersects(b[j])) continue;
                    Rigidbody rt = t.attachedRigidbody, ro = o.attachedRigidbody;
                    if ((rt != null && rt == ro) || (rt == null && ro == null && !(t is CharacterController) && !(o is CharacterController))) continue;
                    now.Add((t, o));
                }
            }
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>(), stayed = new List<(Collider, Collider)>(), exited = new List<(Collider, Collider)>();
            foreach (var p in now) (_overlaps.Contains(p) ? stayed : entered).Add(p);
            foreach (var p in _overlaps)
                if (!now.Contains(p) && p.Item1 != null && p.Item2 != null && p.Item1.enabled && p.Item2.enabled && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy)
                    exited.Add(p);
            _overlaps.Clear();
            _overlaps.UnionWith(now);
            foreach (var p in exited) Send(p, "OnTriggerExit");
            foreach (var p in entered) Send(p, "OnTriggerEnter");
            foreach (var p in stayed) Send(p, "OnTriggerStay");
        }

        static void Send((Collider, Collider) p, string message)
        {
            SendTo(p.Item1, p.Item2, message);
            SendTo(p.Item2, p.Item1, message);
        }

        static void SendTo(Collider self, Collider other, string message)
        {
            if (self == null || other == null) return;
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb == null) continue;
                    MethodInfo m = Find(mb.GetType(), message);
                    if (m == null) continue;
                    try { m.Invoke(mb, new object[] { other }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
        }

        static MethodInfo Find(Type type, string message)
        {
            if (_messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider) }, null);
            return _messages[(type, message)] = found;
        }
    }
}
