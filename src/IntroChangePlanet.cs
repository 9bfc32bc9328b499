/*
 * Recolors the menu planet preview to match terraformation progress. Start swaps in private copies
 * of the planet and atmosphere materials, so later SetColor calls do not alter the shared assets,
 * and it records their original colors as the starting points for blending. SetColors then turns a
 * terraformation value into stepped blend factors by comparing it with the start values of several
 * stages.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class IntroChangePlanet : MonoBehaviour
    {
        public MeshRenderer planet;
        public MeshRenderer atmosphere;

        [ColorUsage(true, true)]
        public Color atmosphereFinalColor;
        public Color waterFinalColor;
        public Color baseFinalColor;

        Color origAtmoPlanet;
        Color origWaterColor;
        Color origAtmo;
        Color origBaseColor;
        Color origCloudsColor;

        public TerraformStage stageBlueSky;
        public TerraformStage stageClouds;
        public TerraformStage stageWater;
        public TerraformStage stageMoss;
        public TerraformStage stageTrees;

        void Start()
        {
            // Each renderer ends up with a single material, the copy of its first one, whatever
            // material count it had before.
            var newMat = new Material(planet.sharedMaterials[0]);
            var workingMats = new System.Collections.Generic.List<Material>(planet.sharedMaterials.Length);
            workingMats.Add(newMat);
            planet.sharedMaterials = workingMats.ToArray();

            var newMat2 = new Material(atmosphere.sharedMaterials[0]);
            var workingMats2 = new System.Collections.Generic.List<Material>(atmosphere.sharedMaterials.Length);
            workingMats2.Add(newMat2);
            atmosphere.sharedMaterials = workingMats2.ToArray();

            // The originals are read after the swap, from the copies, so Start must run before any
            // SetColors call.
            origAtmoPlanet = planet.sharedMaterials[0].GetColor("_AtmosphereColor");
            origWaterColor = planet.sharedMaterials[0].GetColor("_WaterColor");
            origBaseColor = planet.sharedMaterials[0].GetColor("_BaseColormodifier");
            origCloudsColor = planet.sharedMaterials[0].GetColor("_ColorA");

            origAtmo = atmosphere.sharedMaterials[0].GetColor("_AtmosphereColor");
        }

        public void SetColors(float _terraformValue)
        {
            var factor = 0f;
            // The highest stage whose start value lies below the input wins. For example, a value
            // past the water start but not the moss start gives 0.5, which puts the atmosphere
            // halfway to its final color; below the blue-sky start the factor stays 0.
            if (_terraformValue > stageTrees.GetStageStartValue())
            {
                factor = 1f;
            }
            else if (_terraformValue > stageMoss.GetStageStartValue())
            {
                factor = 0.8f;
            }
            else if (_terraformValue > stageWater.GetStageStartValue())
            {
                factor = 0.5f;
            }
            else if (_terraformValue > stageBlueSky.GetStageStartValue())
            {
                factor = 0.25f;
            }

            planet.sharedMaterials[0].SetColor("_AtmosphereColor", Color.Lerp(origAtmoPlanet, atmosphereFinalColor, factor));
            atmosphere.sharedMaterials[0].SetColor("_AtmosphereColor", Color.Lerp(origAtmo, atmosphereFinalColor, factor));

            // The base color stays at its original below moss, moves halfway past moss and goes
            // fully to the final color past trees.
            var newBaseColorFactor = (_terraformValue > stageMoss.GetStageStartValue()) ? 0.5f : 0f;
            newBaseColorFactor = (_terraformValue > stageTrees.GetStageStartValue()) ? 1f : newBaseColorFactor;
            planet.sharedMaterials[0].SetColor("_BaseColormodifier", Color.Lerp(origBaseColor, baseFinalColor, newBaseColorFactor));

            // Only the cloud alpha changes, to 0.3 past the clouds start and 0.1 otherwise; the
            // RGB channels keep their original values.
            var newCloudAlpha = (_terraformValue > stageClouds.GetStageStartValue()) ? 0.3f : 0.1f;
            planet.sharedMaterials[0].SetColor("_ColorA", new Color(origCloudsColor.r, origCloudsColor.g, origCloudsColor.b, newCloudAlpha));

            var enableWaterValue = (_terraformValue > stageWater.GetStageStartValue()) ? 1f : 0f;
            planet.sharedMaterials[0].SetFloat("_EnableWater", enableWaterValue);
            // A blend factor of 1 makes this always the final water color, whatever the value.
            planet.sharedMaterials[0].SetColor("_WaterColor", Color.Lerp(origWaterColor, waterFinalColor, 1f));
        }
    }
}
