// Stand-in for the Unity engine: particles, animation and terrain, inert (state only).
using System.Collections.Generic;
using UnityEngine.Rendering;
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            /// <summary>
            /// The color is dropped, so startColor reads back as a default gradient, while Unity
            /// keeps the color.
            /// </summary>
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient();
        }
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxGradient startColor { get => _ps._startColor; set => _ps._startColor = value; }
            public float simulationSpeed { get => _ps._simulationSpeed; set => _ps._simulationSpeed = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxCurve rateOverTime { get => _ps._rateOverTime; set => _ps._rateOverTime = value; }
        }
        MinMaxGradient _startColor = Color.white;
        MinMaxCurve _rateOverTime = 10f;
        float _simulationSpeed = 1f;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) { isPlaying = true; if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false; }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public float speed = 1f;
        public AnimatorCullingMode cullingMode;
        T Get<T>(string n) => _params.TryGetValue(n, out object v) && v is T t ? t : default;
        public void SetBool(string n, bool v) => _params[n] = v;
        public bool GetBool(string n) => Get<bool>(n);
        public void SetInteger(string n, int v) => _params[n] = v;
        /// <summary>
        /// A trigger is stored as true and stays set, because no state machine runs to consume it
        /// as Unity's does.
        /// </summary>
        public void SetTrigger(string n) => _params[n] = true;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
    }

    public class AnimationState
    {
        public float speed = 1f, normalizedTime;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        public AnimationState this[string name] => _states.TryGetValue(name, out AnimationState s) ? s : _states[name] = new AnimationState();
        public bool Play(string name) => true;
    }

    public class TerrainLayer : Object
    {
        public float smoothness, metallic;
        public Vector4 diffuseRemapMax = Vector4.one;
    }

    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public TerrainLayer[] terrainLayers = new TerrainLayer[0];
        public Bounds bounds => new Bounds(size * 0.5f, size);
        /// <summary>
        /// This is always straight up here, while Unity interpolates the normal from the heightmap.
        /// </summary>
        public Vector3 GetInterpolatedNormal(float x, float y) => Vector3.up;
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public bool drawTreesAndFoliage = true, drawInstanced;
        public float heightmapPixelError = 5f;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.TwoSided;
        /// <summary>
        /// This is always 0 in this stub, as if the terrain were flat at height zero, while Unity
        /// samples the heightmap.
        /// </summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;
        public Vector3 GetPosition() => transform.position;
    }
}
