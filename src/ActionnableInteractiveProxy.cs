using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Relays the action effects of the ActionnableInteractive below it to every peer.
    /// </summary>
    public class ActionnableInteractiveProxy : NetworkBehaviour
    {
        public void BroadcastToAllClients()
        {
            BroadcastServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        private void BroadcastServerRpc()
        {
            PlayActionClientRpc();
        }

        [ClientRpc]
        private void PlayActionClientRpc()
        {
            foreach (ActionnableInteractive actionnableInteractive in GetComponentsInChildren<ActionnableInteractive>())
            {
                actionnableInteractive.OnActionInteractive(false);
            }
        }
    }
}
