/*
 * Asset holding every planet; it hands out only those flagged showInBuild, filtered once and then
 * cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "PlanetList", menuName = "Planet Crafter/PlanetList", order = 0)]
    public class PlanetList : ScriptableObject
    {
        [SerializeField]
        PlanetData[] _planets;
        PlanetData[] _availablePlanetsInBuild;

        public PlanetData[] GetPlanetList(bool allPlanets = false)
        {
            InitPlanetList();
            
            return _availablePlanetsInBuild;
        }

        public int GetPlanetIndex(string id)
        {
            // A null or empty id maps to 0, the first listed planet, while an id that is not found
            // gives -1.
            if (string.IsNullOrEmpty(id))
                return 0;

            InitPlanetList();
            // Indexes count within the filtered array: with A shown, B hidden and C shown, C gets
            // 1.
            int planetIndex = 0;
            foreach (PlanetData planet in _availablePlanetsInBuild)
            {
                if (string.CompareOrdinal(planet.id, id) == 0) return planetIndex;
                planetIndex++;
            }

            return -1;
        }

        void InitPlanetList()
        {
            // The cache is rebuilt whenever it is empty, so if no planet is flagged the filter
            // runs again on every call.
            if (_availablePlanetsInBuild == null || _availablePlanetsInBuild.Length == 0)
            {
                List<PlanetData> result = new List<PlanetData>();
                foreach (PlanetData t in _planets)
                {
                    if (t.showInBuild)
                        result.Add(t);
                }
            
                _availablePlanetsInBuild = result.ToArray();
            }
        }
    }
}
