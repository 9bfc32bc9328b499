/*
 * Computes bounding boxes and random points for scene objects: one method merges every child
 * renderer's world bounds into a box seeded at the object's position, and two overloads pick a
 * random point inside a box, either with Unity's global generator or with a caller-owned
 * Unity.Mathematics.Random.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class BoundsHelper
    {
        public static Bounds GetBoundsOfChildren(GameObject _gameObject)
        {
            // Starting from a zero-size box at the pivot means the result always contains the
            // pivot; with no renderers it stays a zero-size box there.
            Bounds totalBounds = new Bounds(_gameObject.transform.position, new Vector3(0, 0, 0));

            Renderer[] renderers = _gameObject.GetComponentsInChildren<Renderer>();
            if (renderers.Length > 0)
            {
                foreach (Renderer rend in renderers)
                {
                    totalBounds.Encapsulate(rend.bounds);
                }
            }

            return totalBounds;
        }

        public static Vector3 RandomPointInBounds(Bounds bounds)
        {
            return new Vector3(
                Random.Range(bounds.min.x, bounds.max.x),
                Random.Range(bounds.min.y, bounds.max.y),
                Random.Range(bounds.min.z, bounds.max.z)
            );
        }

        public static Vector3 RandomPointInBounds(Bounds bounds, ref Unity.Mathematics.Random random)
        {
            // Passing the generator by ref advances the caller's state, so a given seed yields a
            // repeatable sequence of points.
            return random.NextFloat3(bounds.min, bounds.max);
        }
    }
}
