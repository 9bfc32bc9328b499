/*
 * Trigger volume that unloads its sector's scene when the active player's collider leaves it.
 */
using UnityEngine;

namespace SpaceCraft
{
    // Unload sectors scene when player exits this trigger
    [RequireComponent(typeof(BoxCollider))]
    public class SectorExit : MonoBehaviour
    {
        public Sector sector;
        public Collider collider;
        /// <summary>
        /// Shared by all SectorExit instances and kept separate from the cache in SectorEnter.
        /// </summary>
        private static Collider playerCollider;

        void Start()
        {
            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerSectorName);
        }

        /// <summary>
        /// Draws the collider bounds in red in the editor when selected.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            // Used to display range in editor
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
        }

        void OnTriggerExit(Collider other)
        {
            if (playerCollider == null && Managers.GetManager<PlayersManager>().GetActivePlayerController() != null)
            {
                playerCollider = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.GetComponent<Collider>();
            }

            // Colliders other than the cached player collider are ignored.
            if (playerCollider == other)
            {
                sector.UnloadSector();
            }
        }
    }
}
