/*
 * Keeps an object on the terrain under it, batched through the shared updater coroutine that calls
 * UpdateComponent. It can optionally tilt the object to the terrain normal and snap its height to
 * the terrain surface.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class UpdateUpVectorBasedOnTerrain : GlobalCoroutineUpdater<UpdateUpVectorBasedOnTerrain, WorldObjectsHandler>
    {
        [SerializeField]
        private bool _updateNormal = true;
        [SerializeField]
        private bool _updateHeight = true;

        protected override void UpdateComponent()
        {
            Vector3 position = transform.position;

            Terrain terrain = TerrainHelpers.GetClosestCurrentTerrain(position);
            if (terrain == null)
            {
                return;
            }

            if (_updateNormal)
            {
                Vector3 normal = GetTerrainNormal(terrain, position);

                // Resetting the local rotation first makes InverseTransformDirection convert the
                // world normal into the parent's space rather than through the previous tilt.
                transform.localRotation = Quaternion.identity;
                normal = transform.InverseTransformDirection(normal);
                transform.localRotation = Quaternion.FromToRotation(Vector3.up, normal);
            }

            if (_updateHeight)
            {
                // SampleHeight is relative to the terrain, so the terrain's own y is added back.
                transform.position = new Vector3(position.x, terrain.SampleHeight(position) + terrain.GetPosition().y, position.z);
            }
        }

        private Vector3 GetTerrainNormal(Terrain terrain, Vector3 position)
        {
            if (terrain == null)
                return Vector3.up;

            // Converts to 0–1 coordinates: a terrain at (100, 0, 200) with a 1000×1000 size and a
            // position of (600, y, 450) gives (0.5, 0.25).
            Vector3 local = position - terrain.GetPosition();
            Vector2 uv = new Vector2(local.x / terrain.terrainData.size.x, local.z / terrain.terrainData.size.z);

            return terrain.terrainData.GetInterpolatedNormal(uv.x, uv.y);
        }
    }
}
