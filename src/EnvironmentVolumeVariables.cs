/*
 * One set of environment values kept as an asset: fog, main light, ambient sky, equator and ground
 * colours, skybox, planets colour and hue shift. EnvironmentVolumeLerper blends two such sets into
 * a third.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class EnvironmentVolumeVariables : ScriptableObject
    {
        public string id;
        public int priority;
        public float lerpValue;
        public Color fogColor;
        public float fogStart;
        public float fogEnd;
        public Color mainLightColor;
        public float mainLightIntensity;
        public Color skyColor;
        public Color equatorColor;
        public Color groundColor;
        public float intensityMultiplier;
        public bool changeSkyBox;
        public Material skyboxProceduralMaterial;
        public Color planetsColor;
        public bool changePostProcess;
        public float hueShift;
    }
}
