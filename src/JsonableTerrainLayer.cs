/*
 * Save form of a terrain layer's colours: the layer name, the base and custom colours as strings
 * and their integer lerp values, all copied from TerrainLayerData by the constructor.
 */
using System;

namespace SpaceCraft
{
    [Serializable]
    public class JsonableTerrainLayer
    {
        public string layerId;
        public string colorBase;
        public string colorCustom;
        public int colorBaseLerp;
        public int colorCustomLerp;

        private JsonableTerrainLayer()
        {
        }

        public JsonableTerrainLayer(TerrainLayerData layerData)
        {
            // layerId holds the layer's name.
            layerId = layerData.GetName();
            colorBase = DataTreatments.ColorToString(layerData.GetColorBase());
            colorCustom = DataTreatments.ColorToString(layerData.GetColorCustom());
            colorBaseLerp = layerData.GetColorBaseLerp();
            colorCustomLerp = layerData.GetColorCustomLerp();
        }
    }
}
