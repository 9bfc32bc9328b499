/*
 * Chooses a spawn position for a planet from the spawn set whose id matches the setting, or
 * returns null when none does.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class SpawnLocationHandler
    {
        public static PositionAndRotation GetPositionDependingOnSpawnSetting(string spawnSetting, PlanetData planetData)
        {
            foreach (PlanetData.SpawnPositions positions in planetData.spawnPositions)
            {
                if (string.CompareOrdinal(positions.id, spawnSetting) == 0)
                {
                    // Random.Range with ints excludes the maximum, so the pick is any index from 0
                    // to Count - 1.
                    return positions.positions[Random.Range(0, positions.positions.Count)];
                }
            }

            return null;
        }
    }
}
