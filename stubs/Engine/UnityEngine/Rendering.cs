// Stand-in for the Unity engine: rendering, inert (state only): renderers, meshes, materials, shaders, textures, cameras, lights;
// a renderer is told when its bounds' centre comes into the view of an enabled camera.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        internal Bounds bounds;
        public bool isReadable = true;
        public int vertexCount => vertices.Length;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        Material[] _materials = new Material[0];
        bool _instanced;
        Bounds? _bounds;
        public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set { sharedMaterials = new[] { value }; } }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; } }
        public Material material { get => materials.Length > 0 ? _materials[0] : null; set { sharedMaterial = value; _instanced = true; } }
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    for (int i = 0; i < _materials.Length; i++) if (_materials[i] != null) _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                    _instanced = true;
                }
                return (Material[])_materials.Clone();
            }
            set { sharedMaterials = value; _instanced = true; }
        }
        Bounds LocalBounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }
        public Bounds bounds
        {
            get
            {
                if (_bounds.HasValue) return _bounds.Value;
                Bounds l = LocalBounds;
                Vector3 c = l.center, e = l.extents;
                Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
            set => _bounds = value;
        }
        [NonSerialized] bool _seen;
        /// <summary>
        /// Tests only the centre of each renderer's bounds against each camera and sends
        /// OnBecameVisible when a renderer turns from unseen to seen. It never sends
        /// OnBecameInvisible, which Unity sends when a renderer leaves every camera's view, and
        /// Unity counts any visible part of the bounds.
        /// </summary>
        internal static void UpdateVisibility()
        {
            Camera[] cameras = Array.FindAll(FindObjectsByType<Camera>(FindObjectsSortMode.None), c => c.isActiveAndEnabled);
            foreach (Renderer r in FindObjectsByType<Renderer>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                bool seen = r.enabled && r.gameObject.activeInHierarchy && Array.Exists(cameras, c => c.Sees(r.bounds.center));
                if (seen && !r._seen) r.gameObject.SendMessage("OnBecameVisible");
                r._seen = seen;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name, while Unity's Shader.Find returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        Material() { }
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source._props) _props[p.Key] = p.Value;
        }
        T Get<T>(string n) => _props.TryGetValue(n, out object v) && v is T t ? t : default;
        /// <summary>
        /// True only for names set on this material or copied from a source material; Unity answers
        /// from the properties the shader declares, and this stub keeps no shader.
        /// </summary>
        public bool HasProperty(string n) => _props.ContainsKey(n);
        public Color GetColor(string n) => Get<Color>(n);
        public void SetColor(string n, Color v) => _props[n] = v;
        public float GetFloat(string n) => _props.TryGetValue(n, out object v) ? Convert.ToSingle(v) : 0f;
        public void SetFloat(string n, float v) => _props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n);
        public void SetTexture(string n, Texture v) => _props[n] = v;
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var p in start._props)
                if (end._props.TryGetValue(p.Key, out object e))
                {
                    if (p.Value is Color c && e is Color ce) _props[p.Key] = Color.Lerp(c, ce, t);
                    else if (p.Value is float f && e is float fe) _props[p.Key] = Mathf.Lerp(f, fe, t);
                }
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
        public Color GetPixel(int x, int y) => _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply(bool updateMipmaps = true) { }
        /// <summary>
        /// Gives an empty array, and ReadPixels and Apply do nothing; Unity's EncodeToPNG returns
        /// the encoded image bytes.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public class Sprite : Object { }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, farClipPlane = 1000f;
        internal float nearClipPlane = 0.3f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        internal float aspect => (float)Screen.width / Screen.height;
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        /// <summary>
        /// Does nothing, while Unity renders the camera's view at once.
        /// </summary>
        public void Render() { }
        public Ray ViewportPointToRay(Vector3 p)
        {
            float tv = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), th = tv * aspect;
            Quaternion q = transform.rotation;
            Vector3 d = q * new Vector3((2f * p.x - 1f) * th, (2f * p.y - 1f) * tv, 1f);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
        internal bool Sees(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float tv = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), th = tv * aspect;
            return new Vector3((l.x / (l.z * th) + 1f) * 0.5f, (l.y / (l.z * tv) + 1f) * 0.5f, l.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color fogColor = Color.gray, ambientSkyColor, ambientEquatorColor, ambientGroundColor;
        public static float fogStartDistance, fogEndDistance = 300f, reflectionIntensity = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
