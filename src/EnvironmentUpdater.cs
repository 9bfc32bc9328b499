/*
 * Merges a stack of environment layers into final values and applies them to fog, the sun light,
 * ambient colours, reflection intensity, the skybox material, planet tints, the post-process hue
 * and the reflection probe. Callers push layers through SetVolumeData, which replaces a layer by
 * id or appends it, re-sorts the stack by priority and enables the component. Update then does one
 * merge and disables the component again, so work happens only after a change.
 * InitEnvironmentUpdate must run first because it creates the final and previous value objects the
 * merge needs and records planet colours for OnDestroy to restore.
 */
using AlbetorTools;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace SpaceCraft
{
    public class EnvironmentUpdater : MonoBehaviour
    {
        // Sun
        public Light mainLight;

        //SkyBox
        public Material gameSkyBoxMaterial;

        //Reflection probe buffer off
        public ReflectionProbeUpdater probeUpdater;

        //Post Process
        public Volume globalVolume;
        /// <summary>
        /// Only SetBrightness touches this profile: its ColorAdjustments postExposure tracks the
        /// brightness option alongside the global volume.
        /// </summary>
        public VolumeProfile insideVolume;

        //Planet list
        private List<Material> planetsMaterials = new List<Material>();
        /// <summary>
        /// Indexed in parallel with planetsMaterials. OnDestroy relies on both lists sharing the
        /// same order.
        /// </summary>
        private List<Color> planetsOriginalColors = new List<Color>();

        public EnvironmentVolumeVariables finalEnvironmentValues;

        /// <summary>
        /// Sorted ascending by priority. Index 0 is the base layer, and each later layer blends
        /// over it.
        /// </summary>
        private List<EnvironmentVolumeVariables> volumesStack=new List<EnvironmentVolumeVariables>();

        /// <summary>
        /// Indices are collected in ascending order during the merge and removed after it, so the
        /// loop never edits the list it is walking.
        /// </summary>
        private List<int> toRemoveVolumesIndex = new List<int>();

        /// <summary>
        /// Snapshot of the last applied values. Each engine setting is rewritten only when its
        /// final value differs from this snapshot.
        /// </summary>
        public EnvironmentVolumeVariables previousFinalEnvironmentValues;

        //PostProcesseffect
        private float globalVolumeOriginHue;
        /// <summary>
        /// Stays null when the global volume's profile has no ColorAdjustments override.
        /// </summary>
        private UnityEngine.Rendering.Universal.ColorAdjustments colorAdjustments;

        public void InitEnvironmentUpdate()
        {
            foreach (EnvironmentOtherPlanet planet in FindObjectsByType<EnvironmentOtherPlanet>(FindObjectsSortMode.None))
            {
                // sharedMaterial edits the material asset itself, which every renderer using it
                // shares. That is why OnDestroy writes the original colours back.
                Material planetMat = planet.GetComponent<MeshRenderer>().sharedMaterial;
                planetsMaterials.Add(planetMat);
                planetsOriginalColors.Add(planetMat.GetColor("_SkyblendA"));
            }

            // Previous starts as a fresh default instance, so on the first merge every field that
            // differs from the defaults gets applied.
            previousFinalEnvironmentValues = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            finalEnvironmentValues = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            
            globalVolume.GetComponent<Volume>().profile.TryGet(out colorAdjustments);
            if (colorAdjustments != null)
            {
                globalVolumeOriginHue = colorAdjustments.hueShift.value;
            }

            // Runs after colorAdjustments is fetched so the saved brightness reaches the global
            // volume.
            SetBrightness(GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().brightness);
        }
        // Update is called once per frame
        void Update()
        {
            // Update runs only while the component is enabled. UpdateFinalSettings turns it off at
            // the end of each merge.
            UpdateFinalSettings();
        }

        public void SetVolumeData(EnvironmentVolumeVariables _env)
        {

            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // calls made after destruction are dropped.
            if (this == null)
                return;
            
            SetVolumeDataInStack(_env);
            // OrderBy is a stable sort, so layers with equal priority keep their insertion order.
            volumesStack = new List<EnvironmentVolumeVariables>(volumesStack.OrderBy(o => o.priority).ToList());
            // Schedules a single merge on the next Update.
            enabled = true;
        }

        private void SetVolumeDataInStack(EnvironmentVolumeVariables _env)
        {
            // The id is the key for replacement, so an id-less layer could never be updated in
            // place.
            if (_env.id == null || _env.id == "")
            {
                ErrorsHandler.CriticalError("EnvironmentVolumeVariables set without id, this is not allowed");
                return;
            }

            for(int i=0; i<volumesStack.Count; i++)
            {
                if (volumesStack[i].id == _env.id)
                {
                    // The stored reference is swapped, so later changes the caller makes to that
                    // same object show up on the next merge.
                    volumesStack[i] = _env;
                    return;
                }
            }
            volumesStack.Add(_env);
        }

        private void UpdateFinalSettings()
        {
            
            // Null until InitEnvironmentUpdate has run.
            if (finalEnvironmentValues == null)
                return;
            

            toRemoveVolumesIndex.Clear();

            for (int i=0; i<volumesStack.Count; i++)
            {
                var environmentVariables = volumesStack[i];
                if (i == 0)
                {
                    // Lerping the base layer with itself at 0 copies its values into the result.
                    EnvironmentVolumeLerper.LerpEnvironmentVariables(finalEnvironmentValues, environmentVariables, environmentVariables, 0);
                }
                else
                {
                    // Each later layer pulls the running result toward itself by its own
                    // lerpValue. For example, 0.3 moves every field 30% of the way.
                    EnvironmentVolumeLerper.LerpEnvironmentVariables(finalEnvironmentValues,finalEnvironmentValues, environmentVariables, environmentVariables.lerpValue);
                    // A layer at 0 no longer contributes, so it is queued for removal. The base
                    // layer at index 0 is never removed.
                    if(environmentVariables.lerpValue <= 0)
                    {
                        toRemoveVolumesIndex.Add(i);
                    }
                }
            }

            if (previousFinalEnvironmentValues.fogColor != finalEnvironmentValues.fogColor)
            {
                RenderSettings.fogColor = finalEnvironmentValues.fogColor;
            }

            if (previousFinalEnvironmentValues.fogStart != finalEnvironmentValues.fogStart)
            {
                RenderSettings.fogStartDistance = finalEnvironmentValues.fogStart;
            }

            if (previousFinalEnvironmentValues.fogEnd != finalEnvironmentValues.fogEnd)
            {
                RenderSettings.fogEndDistance = finalEnvironmentValues.fogEnd;
            }

           

            if (previousFinalEnvironmentValues.mainLightColor != finalEnvironmentValues.mainLightColor)
            {
                mainLight.color = finalEnvironmentValues.mainLightColor;
            }

            if (previousFinalEnvironmentValues.mainLightIntensity != finalEnvironmentValues.mainLightIntensity)
            {
                mainLight.intensity = finalEnvironmentValues.mainLightIntensity;
            }


            if (previousFinalEnvironmentValues.skyColor != finalEnvironmentValues.skyColor)
            {
                RenderSettings.ambientSkyColor = finalEnvironmentValues.skyColor;
            }

            if (previousFinalEnvironmentValues.equatorColor != finalEnvironmentValues.equatorColor)
            {
                RenderSettings.ambientEquatorColor = finalEnvironmentValues.equatorColor;
            }

            if (previousFinalEnvironmentValues.groundColor != finalEnvironmentValues.groundColor)
            {
                RenderSettings.ambientGroundColor = finalEnvironmentValues.groundColor;
            }

            if (previousFinalEnvironmentValues.intensityMultiplier != finalEnvironmentValues.intensityMultiplier)
            {
                RenderSettings.reflectionIntensity = finalEnvironmentValues.intensityMultiplier;
            }

            // The horizon colour serves as the change test for the skybox. Lerping a material with
            // itself at 1 copies its properties onto gameSkyBoxMaterial.
            if (finalEnvironmentValues.changeSkyBox)
            {
                if (previousFinalEnvironmentValues.skyboxProceduralMaterial != null)
                {
                    if (previousFinalEnvironmentValues.skyboxProceduralMaterial.GetColor("_HorizonColor") != finalEnvironmentValues.skyboxProceduralMaterial.GetColor("_HorizonColor"))
                    {
                        gameSkyBoxMaterial.Lerp(finalEnvironmentValues.skyboxProceduralMaterial, finalEnvironmentValues.skyboxProceduralMaterial, 1);
                    }
                }
                else
                {
                    // With no previous skybox to compare against, the skybox is applied straight
                    // away.
                    gameSkyBoxMaterial.Lerp(finalEnvironmentValues.skyboxProceduralMaterial, finalEnvironmentValues.skyboxProceduralMaterial, 1);
                }
            }

            // Planet materials are shared assets, so one SetColor per material tints every planet
            // that uses it.
            if (previousFinalEnvironmentValues.planetsColor != finalEnvironmentValues.planetsColor)
            {
                foreach (Material planetMat in planetsMaterials)
                {
                    planetMat.SetColor("_SkyblendA", finalEnvironmentValues.planetsColor);
                }
            }

            // colorAdjustments must not be null when a layer turns on changePostProcess; when no
            // layer does, the hue goes back to the profile's own.
            if(finalEnvironmentValues.changePostProcess)
            colorAdjustments.hueShift.value = finalEnvironmentValues.hueShift;
            else if (colorAdjustments != null)
            colorAdjustments.hueShift.value = globalVolumeOriginHue;

            // Copies the final values into the snapshot that the next merge compares against.
            EnvironmentVolumeLerper.LerpEnvironmentVariables(previousFinalEnvironmentValues, finalEnvironmentValues, finalEnvironmentValues,0);
            // The probe is updated on every merge, whether or not the sky colour changed.
            probeUpdater.UpdateProbe(finalEnvironmentValues.skyColor);

           

            var removedCount = 0;
            foreach(int toRemoveIndex in toRemoveVolumesIndex)
            {
                // Each earlier removal shifts later items down by one. For example, indices 1 and
                // 3 remove 1 and then 3-1=2, which held the original item 3.
                volumesStack.RemoveAt(toRemoveIndex-removedCount);
                removedCount++;
            }
            // Stays off until the next SetVolumeData call.
            enabled = false;
        }

        /// <summary>
        /// The brightness option becomes postExposure on both volumes. Override on the inside
        /// profile also marks the parameter as overridden.
        /// </summary>
        public void SetBrightness(float brightnessLevel)
        {
            if (colorAdjustments != null)
            {
                colorAdjustments.postExposure.value = brightnessLevel;
            }
            if (insideVolume != null && insideVolume.TryGet(out UnityEngine.Rendering.Universal.ColorAdjustments insideColorAdjustments))
            {
                insideColorAdjustments.postExposure.Override(brightnessLevel);
            }
        }

        public void UpdateProbeSettings()
        {
            probeUpdater.UpdateProbePerfedValues();
        }

        private void OnDestroy()
        {
            // Writes back the _SkyblendA colours captured in InitEnvironmentUpdate, pairing them
            // with materials by position.
            int i = 0;
            foreach (Material planetMat in planetsMaterials)
            {
                planetMat.SetColor("_SkyblendA", planetsOriginalColors[i]);
                i++;
            }
        }
    }
}
