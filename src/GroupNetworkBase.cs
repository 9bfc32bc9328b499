/*
 * Keeps a world object's group as an int hash in a network variable, so every peer resolves the
 * same Group through GroupsHandler.GetGroupFromHash. Any client can request deconstruction through
 * a server RPC. The server checks the request, refunds the sender and sends that client the
 * result. It then has every client play the dissolve effect and destroys the world object once the
 * given time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A networked world object's group, shared with every peer, and its deconstruction decided on
    /// the server.
    /// </summary>
    public class GroupNetworkBase : NetworkBehaviour
    {
        private NetworkVariable<int> _groupHash = new NetworkVariable<int>();
        /// <summary>
        /// Set on the server when a deconstruction is accepted and never cleared here, since the
        /// object is destroyed afterwards.
        /// </summary>
        private bool _deconstructing;

        public void SetGroup(int groupHash)
        {
            // Writes a NetworkVariable, which by default only the server may write, so this
            // belongs on the server.
            _groupHash.Value = groupHash;
        }

        public Group GetGroup()
        {
            // Null while the hash is unregistered, for example before GroupsHandler.SetAllGroups
            // has run.
            return GroupsHandler.GetGroupFromHash(_groupHash.Value);
        }

        [ClientRpc]
        public void StartDisolveAnimationClientRpc()
        {
            gameObject.AddComponent<GhostFx>().StartConstructionDisolveAnimation();
        }

        public void Deconstruct(float deconstructTime)
        {
            DeconstructServerRpc(deconstructTime);
        }

        /// <summary>
        /// The refund goes to the asking player's backpack at once; the object dissolves for the
        /// deconstruct time before it is removed.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void DeconstructServerRpc(float deconstructTime, ServerRpcParams serverRpcParams = default)
        {
            ActionDeconstructible actionDeconstructible = GetComponentInChildren<ActionDeconstructible>();
            // Client RPC params aimed only at the requesting client, so the status and result
            // messages reach just that player.
            ClientRpcParams senderParams = NetworkUtils.GetSenderClientParams(serverRpcParams);
            DeconstructStatus status = actionDeconstructible.CheckDeconstructOnServer();
            // A refused check reports its status to the requester alone and changes nothing.
            if (status != DeconstructStatus.Ok)
            {
                DisplayStatusClientRpc(status, senderParams);
                return;
            }
            // Tested after the check, so a repeat request during the dissolve returns silently
            // without a second refund.
            if (_deconstructing)
            {
                return;
            }
            _deconstructing = true;

            PlayerMainController player = Managers.GetManager<PlayersManager>().GetOwnedPlayerController(serverRpcParams.Receive.SenderClientId);
            // Refunded resources come back split into two int lists, dropped and stored, which the
            // requester's client then displays.
            actionDeconstructible.RetrieveResources(player.GetPlayerBackpack().GetInventory(), out List<int> dropped, out List<int> stored);
            DeconstructedClientRpc(dropped.ToArray(), stored.ToArray(), senderParams);
            StartDestructDisolveClientRpc(deconstructTime);
            // Destruction waits the same time the dissolve animation is given, so the effect can
            // run out before the world object goes.
            StartCoroutine(DestroyAfterDelay(actionDeconstructible.GetRootGameObject().GetComponent<WorldObjectAssociated>().GetWorldObject(), deconstructTime));
        }

        [ClientRpc]
        private void DisplayStatusClientRpc(DeconstructStatus status, ClientRpcParams clientRpcParams = default)
        {
            GetComponentInChildren<ActionDeconstructible>().DisplayStatus(status);
        }

        [ClientRpc]
        private void DeconstructedClientRpc(int[] dropped, int[] stored, ClientRpcParams clientRpcParams = default)
        {
            ActionDeconstructible actionDeconstructible = GetComponentInChildren<ActionDeconstructible>();
            actionDeconstructible.StartDeconstructAnim();
            actionDeconstructible.DisplayDeconstructResult(dropped, stored);
        }

        [ClientRpc]
        private void StartDestructDisolveClientRpc(float deconstructTime)
        {
            gameObject.AddComponent<GhostFx>().StartDestructDisolveAnimation(deconstructTime);
        }

        private IEnumerator DestroyAfterDelay(WorldObject worldObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            WorldObjectsHandler.Instance.DestroyWorldObject(worldObject, true);
        }
    }
}
