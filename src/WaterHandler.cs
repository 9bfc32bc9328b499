/*
 * Keeps the water volumes found in the loaded scenes, inactive ones included. The list is empty
 * until InitWaterVolumes runs, and each call replaces it rather than adding to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The water volumes of the loaded planet.
    /// </summary>
    public class WaterHandler : MonoBehaviour
    {
        private List<WaterVolume> _waterVolumes = new List<WaterVolume>();

        public void InitWaterVolumes()
        {
            _waterVolumes = new List<WaterVolume>(FindObjectsByType<WaterVolume>(FindObjectsInactive.Include, FindObjectsSortMode.None));
        }

        public List<WaterVolume> GetAllWaterVolumes() => _waterVolumes;
    }
}
