/*
 * Mirrors the local player's mining, deconstructing and constructing on the other peers. Each
 * public method runs on the owner's side and sends a ServerRpc. The server relays it as a
 * ClientRpc to every client. Each client except the owner, which already acted locally, then plays
 * the matching animation on its copy of the player. Mining also sends the mined object's id, so
 * every peer can aim the ray at its own instance of that object.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Shows the other peers what this player is doing (mining, deconstructing, constructing): their
    /// copy of the player plays the animation, and the mining ray aims at the mined object.
    /// </summary>
    public class PlayerShareState : NetworkBehaviour
    {
        /// <summary>
        /// Length handed to the deconstruct and construct animations. Mining has no length and runs
        /// until the stop message arrives.
        /// </summary>
        public float actionAnimationTime = 0.5f;

        public void StartMining(GameObject target)
        {
            // The world object's id is sent instead of the GameObject, so each peer can look it up
            // in its own world objects handler.
            StartMiningServerRpc(target.GetComponent<WorldObjectAssociated>().GetWorldObject().GetId());
        }

        public void StopMining()
        {
            StopMiningServerRpc();
        }

        public void StartDeconstructing()
        {
            StartDeconstructingServerRpc();
        }

        public void StartConstructing()
        {
            StartConstructingServerRpc();
        }

        /// <summary>
        /// With the default attribute, Netcode lets only the owner of this object call it. The
        /// server does nothing here but forward the call to all clients.
        /// </summary>
        [ServerRpc]
        private void StartMiningServerRpc(int worldObjectId)
        {
            StartMiningClientRpc(worldObjectId);
        }

        [ServerRpc]
        private void StopMiningServerRpc()
        {
            StopMiningClientRpc();
        }

        [ServerRpc]
        private void StartDeconstructingServerRpc()
        {
            StartDeconstructingClientRpc();
        }

        [ServerRpc]
        private void StartConstructingServerRpc()
        {
            StartConstructingClientRpc();
        }

        [ClientRpc]
        private void StartMiningClientRpc(int worldObjectId)
        {
            // The owner receives its own broadcast back and ignores it.
            if (IsOwner)
            {
                return;
            }
            WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            // A peer that lacks the object, or whose object has no GameObject, shows nothing.
            if (worldObject != null && worldObject.GetGameObject() != null)
            {
                GetComponent<PlayerMultitool>().GetMultiToolMine().StartMining(worldObject.GetGameObject(), true);
                GetComponent<PlayerAnimations>().AnimateRecolt(true);
            }
        }

        [ClientRpc]
        private void StopMiningClientRpc()
        {
            if (IsOwner)
            {
                return;
            }
            GetComponent<PlayerMultitool>().GetMultiToolMine().StopMining(false);
            GetComponent<PlayerAnimations>().AnimateRecolt(false);
        }

        [ClientRpc]
        private void StartDeconstructingClientRpc()
        {
            if (!IsOwner)
            {
                GetComponent<PlayerAnimations>().AnimateRecolt(true, actionAnimationTime);
            }
        }

        [ClientRpc]
        private void StartConstructingClientRpc()
        {
            if (!IsOwner)
            {
                GetComponent<PlayerAnimations>().AnimateConstruct(true, actionAnimationTime);
            }
        }
    }
}
