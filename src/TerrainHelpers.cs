using UnityEngine;

namespace SpaceCraft
{
    public static class TerrainHelpers
    {
        /// <summary>
        /// The terrain whose area holds the position, else the one whose area centre is nearest; null when there is none.
        /// </summary>
        public static Terrain GetClosestCurrentTerrain(Vector3 position)
        {
            Terrain closest = null;
            float closestDistance = float.MaxValue;
            foreach (Terrain terrain in Object.FindObjectsByType<Terrain>(FindObjectsSortMode.None))
            {
                Vector3 size = terrain.terrainData.size;
                Vector3 local = position - terrain.GetPosition();
                if (local.x >= 0 && local.z >= 0 && local.x <= size.x && local.z <= size.z)
                {
                    return terrain;
                }
                float distance = Vector2.Distance(new Vector2(local.x, local.z), new Vector2(size.x / 2, size.z / 2));
                if (distance < closestDistance)
                {
                    closest = terrain;
                    closestDistance = distance;
                }
            }
            return closest;
        }
    }
}
