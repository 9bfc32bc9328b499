/*
 * Keeps terrain layer colours and surface values in sync across the network. The server builds one
 * TerrainLayerData per distinct layer name into a NetworkList, applies any colours stored earlier
 * through StoreTerrainDataFromDb, then starts the moss updater. Clients rebuild their local layer
 * list on spawn and reapply every entry whenever the list changes. UpdateTerrainLayer applies a
 * data entry to the matching TerrainLayer asset and, on the server only, writes it back into the
 * list, which replicates it.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

namespace SpaceCraft
{
    public class TerrainVisualsHandler : NetworkBehaviour
    {
        public TerrainMossUpdater terrainMossUpdater;
        
        /// <summary>
        /// Distinct TerrainLayer assets from every terrain with nulls removed, matched to
        /// _terrainLayerDatas by name.
        /// </summary>
        List<TerrainLayer> _allLayers;

        /// <summary>
        /// The replicated layer state: written on the server and read by clients. It is created in
        /// Awake so it exists before network spawn.
        /// </summary>
        NetworkList<TerrainLayerData> _terrainLayerDatas;
        /// <summary>
        /// The last lerp applied by SetTerrainWetness, used to skip small changes.
        /// </summary>
        float _previousLerpValue;

        List<JsonableTerrainLayer> _jsonableTerrainLayers;
        
        void Awake()
        {
            _terrainLayerDatas = new NetworkList<TerrainLayerData>();
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("TerrainVisualsHandler: Network Spawn!");

            // Only clients initialise from spawn; nothing here initialises the server side.
            if (!IsServer)
            {
                // need to update all others when data change
                _terrainLayerDatas.OnListChanged += (e) =>
                {
                    foreach(TerrainLayerData layerData in _terrainLayerDatas)
                    {
                        UpdateTerrainLayer(layerData);
                    }
                };
                InitTerrainVisualsHandler();
            }
        }

        public void InitTerrainVisualsHandler()
        {
            // Init runs once; later calls return as soon as layers exist.
            if (_allLayers != null && _allLayers.Count > 0)
            {
                return;
            }

            _allLayers = new List<TerrainLayer>();
            Terrain[] allTerrains = FindObjectsByType<Terrain>(FindObjectsSortMode.None);
            foreach (Terrain terrain in allTerrains)
            {
                //init list of layers
                foreach(TerrainLayer layer in terrain.terrainData.terrainLayers)
                { 
                    // Contains compares references, so distinct assets sharing a name both stay
                    // here, while the name set below keeps one data entry per name.
                    if (!_allLayers.Contains(layer))
                    {
                        _allLayers.Add(layer);
                    }
                }
            }

            // remove empty layers
            for (int i = _allLayers.Count - 1; i > -1; i--)
            {
                if (_allLayers[i] == null)
                {
                    _allLayers.RemoveAt(i);
                }
            }

            if (IsServer)
            {
                // init data terrain layers for server
                HashSet<string> layersAdded = new HashSet<string>();
                foreach (TerrainLayer layer in _allLayers)
                {
                    if(!layersAdded.Contains(layer.name))
                    {
                        layersAdded.Add(layer.name);
                        _terrainLayerDatas.Add(new TerrainLayerData(layer.name, layer.smoothness, layer.metallic));
                    }
                }

                // Stored colours are applied only if StoreTerrainDataFromDb ran before init; this
                // call also starts moss updating.
                SetTerrainsColorsFromDb();
            }
            else
            {
                // update color for client
                foreach (TerrainLayerData layerData in _terrainLayerDatas)
                {
                    UpdateTerrainLayer(layerData);
                }
            }
        }

        public void SetTerrainWetness(float lerpValue, float wetness)
        {
            // Zero or negative wetness leaves the layers untouched.
            if (wetness <= 0)
            {
                return;
            }
            float updateWetnessInterval = Performances.ReduceFloatAccordingToLevel(0.025f, -30);

            // Throttles updates: a change smaller than the interval is skipped, except at
            // lerpValue 0, which always applies. With the interval at 0.025 and a previous value
            // of 0.5, a new value of 0.51 is skipped while 0.53 applies.
            if (lerpValue != 0 && Mathf.Abs(lerpValue - _previousLerpValue) < updateWetnessInterval)
            {
                return;
            }

            if(_allLayers == null)
            {
                return;
            }

            foreach (TerrainLayer layer in _allLayers)
            {
                if(GetTerrainLayerDataByName(layer.name, out TerrainLayerData layerData))
                {
                    // Lerps from the stored originals rather than current values, so repeated
                    // calls do not compound.
                    layer.smoothness = Mathf.Lerp(layerData.smoothness, wetness, lerpValue);
                    layer.metallic = Mathf.Lerp(layerData.metallic, wetness, lerpValue);
                }
            }
            _previousLerpValue = lerpValue;
        }

        public void UpdateTerrainLayer(TerrainLayerData layerData)
        {
            foreach (TerrainLayer terrainLayer in _allLayers)
            {
                // Uses an ordinal name match, and only the first matching asset is recoloured.
                if (string.CompareOrdinal(layerData.GetName(), terrainLayer.name) == 0)
                {
                    layerData.UpdateLayerColor(terrainLayer);
                    break;
                }
            }

            // The write-back happens even when no asset matched the name.
            UpdateTerrainLayerList(layerData);
        }

        void SetTerrainLayerData(string layerName , Color colorBase, Color colorCustom, int colorBaseLerp, int colorCustomLerp)
        {
            if (GetTerrainLayerDataByName(layerName, out TerrainLayerData layerData))
            {
                layerData.SetColorBase(colorBase);
                layerData.SetColorCustom(colorCustom);
                layerData.SetColorBaseLerp(colorBaseLerp);
                layerData.SetColorCustomLerp(colorCustomLerp);
                UpdateTerrainLayerList(layerData);
            }
        }

        void SetTerrainsColorsFromDb()
        {
            if (_jsonableTerrainLayers != null)
            {
                foreach (JsonableTerrainLayer jsonData in _jsonableTerrainLayers)
                {
                    // Entries whose layer id has no matching data are ignored by
                    // SetTerrainLayerData.
                    SetTerrainLayerData(jsonData.layerId, DataTreatments.StringToColor(jsonData.colorBase), DataTreatments.StringToColor(jsonData.colorCustom),jsonData.colorBaseLerp, jsonData.colorCustomLerp);
                }
            }

            foreach(TerrainLayer layer in _allLayers)
            {
                if (GetTerrainLayerDataByName(layer.name, out TerrainLayerData layerData))
                {
                    layerData.UpdateLayerColor(layer);
                }
            }

            terrainMossUpdater.StartMossUpdating();
        }

        public TerrainLayerData GetTerrainLayerData(int index)
        {
            // The index must lie between 0 and GetTerrainLayerDataCount() − 1.
            return _terrainLayerDatas[index];
        }

        public int GetTerrainLayerDataCount()
        {
            return _terrainLayerDatas.Count;
        }

        public void StoreTerrainDataFromDb(List<JsonableTerrainLayer> _jsonableTerrainLayers)
        {
            this._jsonableTerrainLayers = _jsonableTerrainLayers;
        }

        public override void OnDestroy()
        {
            // Restores each layer's stored smoothness, metallic and colour remap when this object
            // is destroyed.
            ResetTerrainValues();
            base.OnDestroy();
        }

        public void ResetTerrainValues()
        {
            if(_allLayers == null)
            {
                return;
            }
            foreach (TerrainLayer layer in _allLayers)
            {
                if (GetTerrainLayerDataByName(layer.name, out TerrainLayerData layerData))
                {
                    layer.smoothness = layerData.smoothness;
                    layer.metallic = layerData.metallic;
                    layer.diffuseRemapMax = Color.white;;
                }
            }
        }

        bool GetTerrainLayerDataByName(string name, out TerrainLayerData layerData)
        {
            foreach (TerrainLayerData terrainLayerData in _terrainLayerDatas)
            {
                if (string.CompareOrdinal(name, terrainLayerData.GetName()) == 0)
                {
                    layerData = terrainLayerData;
                    return true;
                }
            }

            // On a miss, the out value is a default struct and the method returns false, so
            // callers must check the result.
            layerData = new TerrainLayerData();
            return false;
        }

        void UpdateTerrainLayerList(TerrainLayerData layerData)
        {
            if(!IsServer)
            {
                return;
            }

            for (int i = 0; i < _terrainLayerDatas.Count; i++)
            {
                TerrainLayerData terrainLayerData = _terrainLayerDatas[i];
                if (string.CompareOrdinal(layerData.GetName(), terrainLayerData.GetName()) == 0)
                {
                    // Assigning an element of the NetworkList replaces the struct at i, which
                    // replicates the change to clients; only the first name match is replaced.
                    _terrainLayerDatas[i] = layerData;
                    break;
                }
            }
        }
    }
}
