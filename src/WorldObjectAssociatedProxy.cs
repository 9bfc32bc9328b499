/*
 * Lets any peer fetch the id of the world object in its children. The caller's callback is queued,
 * and a server RPC asks the server for the id. The server answers through a client RPC targeted
 * with NetworkUtils.GetSenderClientParams, which runs and empties the queue.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Gives any peer the id of the world object below it, asked from the server.
    /// </summary>
    public class WorldObjectAssociatedProxy : NetworkBehaviour
    {
        private readonly List<Action<int>> _idCallbacks = new List<Action<int>>();

        public void GetId(Action<int> callback)
        {
            _idCallbacks.Add(callback);
            GetIdServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        private void GetIdServerRpc(ServerRpcParams serverRpcParams = default)
        {
            int id = GetComponentInChildren<WorldObjectAssociated>().GetWorldObject().GetId();
            GiveIdClientRpc(id, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void GiveIdClientRpc(int id, ClientRpcParams clientRpcParams = default)
        {
            // Copied and cleared first, so a callback that calls GetId again is queued for the
            // next answer rather than run in this loop.
            List<Action<int>> callbacks = new List<Action<int>>(_idCallbacks);
            _idCallbacks.Clear();
            foreach (Action<int> callback in callbacks)
            {
                callback(id);
            }
        }
    }
}
