/*
 * Asset describing one planet: its scene, the content lists that belong to it and its named sets
 * of spawn positions. The getters return the serialized lists as they are, and
 * GetSpawnPositionIndex finds a spawn set by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "PlanetData", menuName = "Planet Crafter/PlanetData", order = 0)]
    public class PlanetData : ScriptableObject
    {
        public string id;
        public string sceneName;
        /// <summary>
        /// Read by PlanetList to decide which planets appear in the available list.
        /// </summary>
        public bool showInBuild;
        
        [Tooltip("Meteo events for this planet")]
        public List<MeteoEventData> meteoEvents;
        [Tooltip("Loot stages for this planet")]
        public List<InventoryLootStage> lootTerraStages;
        [Tooltip("Evolutionners for this planet")]
        public List<TerraformationEvolutionnerData> evolutionners;
        [Tooltip("Music Tracks for this planet")]
        public List<MusicData> musicTracks;
        [Tooltip("Genetics traits that can be extracted on this Planet")]
        public List<GeneticTraitData> availableGeneticTraits;

        [Tooltip("List of spawn positions for this Planet")]
        public SpawnPositions[] spawnPositions;

        public string GetPlanetId() => id;
        public string GetPlanetSceneName() => sceneName;
        public List<MeteoEventData> GetPlanetMeteoEvents() => meteoEvents;
        public List<InventoryLootStage> GetPlanetLootStages() => lootTerraStages;
        public List<TerraformationEvolutionnerData> GetPlanetEvolutionners() => evolutionners;
        public List<MusicData> GetPlanetMusicTracks() => musicTracks;
        public List<GeneticTraitData> GetAvailableGeneticsTraits() => availableGeneticTraits;

        /// <summary>
        /// Uses an ordinal, case-sensitive match on id. A missing id, or an empty array, yields 0,
        /// so callers get the first set rather than an error.
        /// </summary>
        public int GetSpawnPositionIndex(string spawnId)
        {
            for (int i = 0; i < spawnPositions.Length; i++)
            {
                if (string.CompareOrdinal(spawnPositions[i].id, spawnId) == 0)
                {
                    return i;
                }
            }

            return 0;
        }
        
        [System.Serializable]
        public class SpawnPositions
        {
            public string id;
            public List<PositionAndRotation> positions;

            /// <summary>
            /// Returns the id, so the entry reads by its name wherever it is turned into text.
            /// </summary>
            public override string ToString()
            {
                return id;
            }
        }
    }
}
