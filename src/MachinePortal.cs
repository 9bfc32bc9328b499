using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A portal's gate: the local player entering its trigger is sent to the teleport position; through the entry, the
    /// player then respawns at its exit.
    /// </summary>
    public class MachinePortal : MonoBehaviour
    {
        [Tooltip("Where a player coming through the other end arrives")]
        public GameObject exitPosition;

        private Vector3 _teleportPosition;
        private Quaternion _teleportRotation;
        private bool _isEntry;

        public GameObject GetExitPosition()
        {
            return exitPosition;
        }

        public void SetTeleportPosition(Vector3 position, Quaternion rotation, bool isEntry)
        {
            _teleportPosition = position;
            _teleportRotation = rotation;
            _isEntry = isEntry;
        }

        private void OnTriggerEnter(Collider other)
        {
            PlayerMainController player = other.GetComponentInParent<PlayerMainController>();
            if (player != null && player == Managers.GetManager<PlayersManager>().GetActivePlayerController())
            {
                // Going in through the entry, a player who dies on the other side comes back out of this portal.
                if (_isEntry)
                {
                    player.GetPlayerStatus().SetLastBreathingPosition(exitPosition);
                }
                player.SetPlayerPlacement(_teleportPosition, _teleportRotation);
            }
        }
    }
}
