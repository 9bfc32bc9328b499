/*
 * Relays a constructible's crafts and grower between peers. A craft animation goes from client to
 * server, then to every client except the sender. Grower state and removal reach peers through
 * client RPCs, which only non-server peers apply to their own MachineGrower.
 */
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Network relay of a constructible: craft animations and the grower's state reach every peer.
    /// </summary>
    public class ConstructibleProxy : NetworkBehaviour
    {
        public void StartCraftAnimation(int groupHash)
        {
            StartCraftAnimationServerRpc(groupHash);
        }

        [ServerRpc(RequireOwnership = false)]
        private void StartCraftAnimationServerRpc(int groupHash, ServerRpcParams serverRpcParams = default)
        {
            // The sender id is filled in by the network layer from the RPC parameters, so callers
            // do not pass it.
            StartCraftAnimationClientRpc(groupHash, serverRpcParams.Receive.SenderClientId);
        }

        [ClientRpc]
        private void StartCraftAnimationClientRpc(int groupHash, ulong senderClientId)
        {
            // The sender has played it already.
            if (NetworkManager.Singleton.LocalClientId != senderClientId)
            {
                GetComponentInChildren<ActionCrafter>().CraftAnimation((GroupItem)GroupsHandler.GetGroupFromHash(groupHash), false);
            }
        }

        public void MachineGrowerUpdate(int growableGroupHash, float growth)
        {
            // Only the server may invoke a client RPC, so this is meant to be called on the
            // server.
            MachineGrowerUpdateClientRpc(growableGroupHash, growth);
        }

        [ClientRpc]
        private void MachineGrowerUpdateClientRpc(int growableGroupHash, float growth)
        {
            // The server's grower made this state; clients show it.
            if (IsServer)
            {
                return;
            }
            MachineGrower machineGrower = GetComponent<MachineGrower>();
            machineGrower.StopGrowing();
            // Hash 0 means nothing is growing: the client's grower is stopped and left empty.
            if (growableGroupHash != 0)
            {
                machineGrower.StartGrowing(GroupsHandler.GetGroupFromHash(growableGroupHash), growth);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        public void MachineGrowerDestroyGrowingServerRpc()
        {
            // Any peer may ask for this, because ownership is not required; the server relays it
            // to all clients.
            MachineGrowerDestroyGrowingClientRpc();
        }

        [ClientRpc]
        private void MachineGrowerDestroyGrowingClientRpc()
        {
            if (!IsServer)
            {
                GetComponent<MachineGrower>().DestroyGrowing();
            }
        }
    }
}
