/*
 * Trigger volume that loads its sector's scene when the active player's collider enters it.
 */
using UnityEngine;

namespace SpaceCraft
{
    // Load sectors scene when player enters this trigger
    [RequireComponent(typeof(BoxCollider))]
    public class SectorEnter : MonoBehaviour
    {
        public Sector sector;
        public Collider collider;

        /// <summary>
        /// Shared by all SectorEnter instances and fetched once an active player controller exists.
        /// </summary>
        private static Collider playerCollider;

        void Start()
        {
            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerSectorName);
        }

        /// <summary>
        /// Draws the collider bounds in green in the editor when selected.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            // Used to display range in editor
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
        }

        void OnTriggerEnter(Collider other)
        {
            if (playerCollider == null && Managers.GetManager<PlayersManager>().GetActivePlayerController() != null)
            {
                playerCollider = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.GetComponent<Collider>();
            }

            // Colliders other than the cached player collider are ignored.
            if (playerCollider == other)
            {
                sector.LoadSector();
            }
        }
    }
}
