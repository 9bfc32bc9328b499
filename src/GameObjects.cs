using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Helpers acting on a GameObject and all its children.
    /// </summary>
    public static class GameObjects
    {
        /// <summary>
        /// Immediate takes the children out of the hierarchy at once; otherwise they stay until the
        /// end of the frame.
        /// </summary>
        public static void DestroyAllChildren(GameObject parent, bool immediate)
        {
            for (int i = parent.transform.childCount - 1; i >= 0; i--)
            {
                GameObject child = parent.transform.GetChild(i).gameObject;
                if (immediate)
                {
                    child.transform.SetParent(null);
                }
                Object.Destroy(child);
            }
        }

        /// <summary>
        /// With removeTriggers false, trigger colliders are kept.
        /// </summary>
        public static void RemoveCollidersOnChildren(GameObject gameObject, bool removeTriggers = true)
        {
            foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>(true))
            {
                if (removeTriggers || !collider.isTrigger)
                {
                    Object.Destroy(collider);
                }
            }
        }

        public static void RemoveParticlesOnChildren(GameObject gameObject)
        {
            foreach (ParticleSystem particleSystem in gameObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                Object.Destroy(particleSystem);
            }
        }

        public static void SetKinematicOnChildren(GameObject gameObject, bool isKinematic)
        {
            foreach (Rigidbody rigidbody in gameObject.GetComponentsInChildren<Rigidbody>(true))
            {
                rigidbody.isKinematic = isKinematic;
            }
        }
    }
}
