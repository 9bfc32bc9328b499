using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A portal's gate: the local player entering its trigger is sent to the teleport position.
    /// </summary>
    public class MachinePortal : MonoBehaviour
    {
        [Tooltip("Where a player coming through the other end arrives")]
        public GameObject exitPosition;

        private Vector3 _teleportPosition;
        private Quaternion _teleportRotation;

        public GameObject GetExitPosition()
        {
            return exitPosition;
        }

        public void SetTeleportPosition(Vector3 position, Quaternion rotation, bool isEntry)
        {
            _teleportPosition = position;
            _teleportRotation = rotation;
        }

        private void OnTriggerEnter(Collider other)
        {
            PlayerMainController player = other.GetComponentInParent<PlayerMainController>();
            if (player != null && player == Managers.GetManager<PlayersManager>().GetActivePlayerController())
            {
                player.SetPlayerPlacement(_teleportPosition, _teleportRotation);
            }
        }
    }
}
