/*
 * An evolution asset that tints the diffuseRemapMax of the listed terrain layers between
 * startColor and stopColor by terraformation progress, skipping unchanged progress.
 * SetOriginalValues snapshots each layer's colour in list order, and ResetToOriginalValues writes
 * those colours back. TerrainLayer is an asset, so the tint persists on it until the reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "TerrainLayerEvolutionData", menuName = "Planet Crafter/TerrainLayerEvolutionData", order = 0)]
    public class TerrainLayerEvolutionData : TerraformationEvolutionnerData
    {
        public List<TerrainLayer> terrainLayers;
        public Color startColor;
        public Color stopColor;

        private List<Color> originalColors;
        private static TerrainVisualsHandler terrainVisualsHandler;

        public override void SetEvolutionnerLerpValue(float lerpValue)
        {
            if (terrainVisualsHandler == null)
            {
                terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();
            }
            if (IsLerpValueTheSameAsBefore(lerpValue))
            {
                return;
            }
            

            ChangeTerrainsColor(lerpValue);
            base.SetEvolutionnerLerpValue(lerpValue);
        }

        private void ChangeTerrainsColor(float lerpValue)
        {
            foreach (TerrainLayer terrainLayer in terrainLayers)
            {
                // Every layer gets the same blended colour. For example, 0.5 gives the midpoint of
                // startColor and stopColor.
                terrainLayer.diffuseRemapMax = Color.Lerp(startColor, stopColor, lerpValue);
            }
        }

        public override void SetOriginalValues()
        {
            // diffuseRemapMax is a Vector4 and is cast to Color. The list holds one entry per
            // layer, in the same order as terrainLayers.
            originalColors = terrainLayers.ConvertAll(terrainLayer => (Color)terrainLayer.diffuseRemapMax);
        }

        public override void ResetToOriginalValues()
        {
            foreach (TerrainLayer terrainLayer in terrainLayers)
            {
                // The colour is looked up by the layer's position in terrainLayers, which matches
                // the order of the snapshot.
                terrainLayer.diffuseRemapMax = originalColors[terrainLayers.IndexOf(terrainLayer)];
            }
        }
    }
}
