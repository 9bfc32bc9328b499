/*
 * Tints terrain layers with moss colours, one layer at a time, on a timer that
 * TerrainVisualsHandler starts. Each tick, once world units are ready and past the start stage, it
 * works out how many layers should be fully mossed: a fixed natural count plus one per moss rocket
 * in the world. It then continues the single layer already in progress, or picks a fresh
 * uncoloured one, and raises that layer's colour lerp toward 100. The first natural layers follow
 * the world unit's progress between the start and end stages, while later layers grow over a fixed
 * time per rocket. Every change goes back through TerrainVisualsHandler.UpdateTerrainLayer, which
 * stores it in the networked layer list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class TerrainMossUpdater : MonoBehaviour
    {
        public TerrainVisualsHandler terrainVisualsHandler;

        public TerraformStage startMossTerraStage; // moss begins to grow when this world unit is reached
        public TerraformStage endMossTerraStage; // moss is fully grown when this world unit is reached
        public GroupData rocketMossGroup; // group to recognize all rockets with the moss object
        public List<TerrainLayer> layersToMoss; // terrain that will become green from rocket
        
        public List<Color> mossPotentialColors; // various colors of moss
        [Tooltip(" Moss layers will be updated every x second")]
        public float updateEvery = 5f; // every x second, a vegetation layer is updated
        [Tooltip("Moss will grow in X minutes after a rocket is sent")]
        public float mossTimeToGrowAfterRocket; // moss will cover the layer evenly in x minute after a rocket is detected
        [Tooltip("This num of layers will be covered organicly, others will need moss rockets")]
        public int naturalMossLayersCount;
        int mossRocketsSend; // how many moss rockets are detected

        /// <summary>
        /// Resolved lazily, so it can be null on early ticks until the manager is found.
        /// </summary>
        WorldUnitsHandler worldUnitsHandler;

        public void StartMossUpdating()
        {
            StartCoroutine(UpdateMoss());
        }

        IEnumerator UpdateMoss()
        {
            while (true)
            {
                if(worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                // Recomputed every tick from updateEvery through
                // Performances.ReduceFloatAccordingToLevel.
                float time = Performances.ReduceFloatAccordingToLevel(updateEvery, -30);
                if(worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() && worldUnitsHandler.IsWorldValuesAreBetweenStages(startMossTerraStage))
                { 
                    UpdateMossRocketsSendNumber();

                    // For example, 3 natural layers and 2 rockets in the world mean 5 layers are
                    // needed at 100.
                    int totalNumberOfMossLayerNeeded = naturalMossLayersCount + mossRocketsSend;

                    int numberOfLayerAtMax = GetNumberOfLayerAtMax();

                    // Compares the count of all layer data entries at 100 or more with the number
                    // of mossable layers.
                    if(numberOfLayerAtMax  >= layersToMoss.Count)
                    {
                        StopAllCoroutines(); // when world is terraformed maximum
                    }

                    if(numberOfLayerAtMax < totalNumberOfMossLayerNeeded)
                    {
                        // Only one layer grows at a time: a layer partway between 0 and 100 is
                        // always continued before a new one is started.
                        TerrainLayerData? layerDataInProgress = GetLayerDataNotAZeroAOrHundred();
                        TerrainLayerData? layerDataTmp = layerDataInProgress ?? GetRandomLayerToMossLayerData();

                        int timeIncrement = 0;
                        if(layerDataTmp != null)
                        {
                            // TerrainLayerData is a struct, so this is a copy; the changes below
                            // take effect only when passed to UpdateTerrainLayer.
                            TerrainLayerData layerData = (TerrainLayerData)layerDataTmp;

                            // A freshly started layer gets a random moss colour, and timeIncrement
                            // 1 shifts the threshold window below one layer step further on.
                            if(layerDataInProgress == null)
                            {
                                layerData.SetColorBase(mossPotentialColors[Random.Range(0, mossPotentialColors.Count)]);
                                timeIncrement++;
                            }

                            float mossColvertageBasedOnWorldTerraformationCompletion = 0;
                            // Worked example: start stage value 0, end stage value 300 and 3
                            // natural layers give 100 units per layer. With 1 layer at max, a
                            // layer in progress and a current value of 150, the window is 100 to
                            // 200, which gives 50 and a stored value of 51.
                            if (numberOfLayerAtMax < naturalMossLayersCount)
                            {
                                float minTerraUnitValue = startMossTerraStage.GetStageStartValue();
                                float maxTerraUnitValue = endMossTerraStage.GetStageStartValue();
                                float terraUnitRange = maxTerraUnitValue - minTerraUnitValue;
                                int nbOfLayerNeededToMossByWorldUnitValue = naturalMossLayersCount;
                                float _TerraUnitValueToMossByLayer = terraUnitRange / nbOfLayerNeededToMossByWorldUnitValue;
                                // The current value is read from the end stage's world unit type,
                                // while both window edges come from stage start values.
                                float currentTerraUnitValue = worldUnitsHandler.GetUnit(endMossTerraStage.GetWorldUnitType()).GetValue();
                                float previewStageThreshold = minTerraUnitValue + _TerraUnitValueToMossByLayer * (numberOfLayerAtMax + timeIncrement);
                                float nextStageThreshold = minTerraUnitValue + (_TerraUnitValueToMossByLayer * (numberOfLayerAtMax + 1 + timeIncrement));
                                // InverseLerp clamps to the range 0 to 1, so coverage here stays
                                // between 0 and 100 and the stored value between 1 and 101.
                                mossColvertageBasedOnWorldTerraformationCompletion = Mathf.InverseLerp(previewStageThreshold, nextStageThreshold, currentTerraUnitValue) * 100;
                            }
                            else
                            {
                                // Each tick adds 100 divided by the number of ticks in the grow
                                // time. Example: 2 minutes with a 5 second tick is 24 ticks, about
                                // 4.2 per tick, at least 1 as the value is whole. The 1 added below
                                // is already in the layer's value.
                                mossColvertageBasedOnWorldTerraformationCompletion = layerData.GetColorBaseLerp() - 1 + Mathf.Max(1, 100 / (mossTimeToGrowAfterRocket * 60 / updateEvery));
                            }

                            // The extra 1 keeps a started layer above 0, so
                            // GetLayerDataNotAZeroAOrHundred finds it as in progress on the next
                            // tick.
                            int mossColvertage = 1 + Mathf.RoundToInt(mossColvertageBasedOnWorldTerraformationCompletion); // 0 is not coloured

                            // Values of 100 or more count as fully mossed in
                            // GetNumberOfLayerAtMax.
                            layerData.SetColorBaseLerp(mossColvertage);
                            terrainVisualsHandler.UpdateTerrainLayer(layerData);
                        } 
                    }
                }
                yield return new WaitForSeconds(time);
            }
        }

        TerrainLayerData? GetLayerDataNotAZeroAOrHundred()
        {
            // Returns the first in-progress layer in list order, not a random one.
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                TerrainLayerData layerData = terrainVisualsHandler.GetTerrainLayerData(i);
                if (layerData.GetColorBaseLerp() > 0 && layerData.GetColorBaseLerp() < 100)
                {
                    return layerData;
                }
            }
            return null;
        }

        int GetNumberOfLayerAtMax()
        {
            int nb = 0;
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                TerrainLayerData layerData = terrainVisualsHandler.GetTerrainLayerData(i);
                // Uses >= because stored values can exceed 100, for example 101 from the natural
                // branch.
                if (layerData.GetColorBaseLerp() >= 100)
                {
                    nb++;
                }
            }
            return nb;
        }

        TerrainLayerData? GetRandomLayerToMossLayerData()
        {
            // Makes up to 200 random draws from layersToMoss. Each draw scans all layer data for a
            // name match still at 0, so the method returns null if no such layer turns up within
            // those draws.
            int cycles = 200;
            for (int cycle = 0; cycle < cycles; cycle++)
            {
                TerrainLayer potentialLayerToMoss = layersToMoss[Random.Range(0, layersToMoss.Count)];
                for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
                {
                    TerrainLayerData layerData = terrainVisualsHandler.GetTerrainLayerData(i);
                    if (layerData.GetName() == potentialLayerToMoss.name && layerData.GetColorBaseLerp() == 0)
                    {
                        return layerData;
                    }
                }
            }
            return null;
        }

        void UpdateMossRocketsSendNumber()
        {
            // Takes the count of rocket-group objects currently in the world at each tick, so the
            // needed total follows that count rather than a running tally.
            mossRocketsSend = WorldObjectsHandler.Instance.GetObjectInWorldObjectsCount(rocketMossGroup);
        }
    }
}
