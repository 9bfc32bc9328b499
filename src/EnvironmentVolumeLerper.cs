using UnityEngine;

namespace SpaceCraft
{
    public static class EnvironmentVolumeLerper
    {
        /// <summary>
        /// Writes into target the blend from one layer to another (0 gives from, 1 gives to); the switches and the skybox come
        /// from the "to" layer as soon as it has weight. The target keeps its own id, priority and lerp value.
        /// </summary>
        public static void LerpEnvironmentVariables(EnvironmentVolumeVariables target, EnvironmentVolumeVariables from, EnvironmentVolumeVariables to, float lerpValue)
        {
            bool toApplies = lerpValue > 0;
            target.fogColor = Color.Lerp(from.fogColor, to.fogColor, lerpValue);
            target.fogStart = Mathf.Lerp(from.fogStart, to.fogStart, lerpValue);
            target.fogEnd = Mathf.Lerp(from.fogEnd, to.fogEnd, lerpValue);
            target.mainLightColor = Color.Lerp(from.mainLightColor, to.mainLightColor, lerpValue);
            target.mainLightIntensity = Mathf.Lerp(from.mainLightIntensity, to.mainLightIntensity, lerpValue);
            target.skyColor = Color.Lerp(from.skyColor, to.skyColor, lerpValue);
            target.equatorColor = Color.Lerp(from.equatorColor, to.equatorColor, lerpValue);
            target.groundColor = Color.Lerp(from.groundColor, to.groundColor, lerpValue);
            target.intensityMultiplier = Mathf.Lerp(from.intensityMultiplier, to.intensityMultiplier, lerpValue);
            target.planetsColor = Color.Lerp(from.planetsColor, to.planetsColor, lerpValue);
            target.hueShift = Mathf.Lerp(from.hueShift, to.hueShift, lerpValue);
            target.changeSkyBox = from.changeSkyBox || (toApplies && to.changeSkyBox);
            target.skyboxProceduralMaterial = toApplies && to.changeSkyBox ? to.skyboxProceduralMaterial : from.skyboxProceduralMaterial;
            target.changePostProcess = from.changePostProcess || (toApplies && to.changePostProcess);
        }
    }
}
