// Stand-in for the Unity render pipeline: post-process volumes, inert (state only), and the URP overrides the game reads.
using System.Collections.Generic;
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public class VolumeParameter<T>
    {
        public T value;
        /// <summary>
        /// overrideState is dropped, and Override only sets the value; in Unity the parameter keeps
        /// overrideState and Override also sets it to true.
        /// </summary>
        public VolumeParameter(T value, bool overrideState = false) { this.value = value; }
        public void Override(T x) { value = x; }
    }
    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { } }
    public class ClampedFloatParameter : FloatParameter
    {
        /// <summary>
        /// min and max are ignored, so values are never clamped as Unity's parameter clamps them.
        /// </summary>
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { }
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components) if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }
    }

    public class Volume : Behaviour
    {
        VolumeProfile _profile;
        public VolumeProfile profile { get => _profile ??= new VolumeProfile(); set => _profile = value; }
    }
}
namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter hueShift = new ClampedFloatParameter(0f, -180f, 180f);
    }
}
