/*
 * The server seeds the list from the world object at spawn. Any peer's change goes through a
 * server RPC, which stores it in the world object and then broadcasts it to clients, where each
 * peer rebuilds its list. Groups travel as stable hash codes and are turned back into groups on
 * arrival.
 */
using System.Collections.Generic;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// The groups linked to a machine (what it crafts or converts), kept in its world object and
    /// shared with every peer. Never null: no link is an empty list.
    /// </summary>
    public class LinkedGroupsProxy : NetworkBehaviour
    {
        /// <summary>
        /// Callers get this same instance, so they see later changes without asking again.
        /// </summary>
        private readonly List<Group> _linkedGroups = new List<Group>();

        public override void OnNetworkSpawn()
        {
            // Only the server fills the list at spawn; a client's list stays empty until a client
            // RPC arrives.
            if (IsServer)
            {
                List<Group> linkedGroups = GetComponentInParent<WorldObjectAssociated>().GetWorldObject().GetLinkedGroups();
                if (linkedGroups != null)
                {
                    _linkedGroups.AddRange(linkedGroups);
                }
            }
        }

        public List<Group> GetLinkedGroups()
        {
            return _linkedGroups;
        }

        public void SetLinkedGroups(List<Group> groups)
        {
            // A null list is sent as an empty array.
            SetLinkedGroupsServerRpc(groups == null ? new int[0] : groups.ConvertAll(group => group.stableHashCode).ToArray());
        }

        /// <summary>
        /// RequireOwnership false lets any client call this, not only the owner.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void SetLinkedGroupsServerRpc(int[] groupsHash)
        {
            // An empty array is stored as null on the world object.
            GetComponentInParent<WorldObjectAssociated>().GetWorldObject().SetLinkedGroups(groupsHash.Length == 0 ? null : GetGroups(groupsHash));
            SetLinkedGroupsClientRpc(groupsHash);
        }

        [ClientRpc]
        private void SetLinkedGroupsClientRpc(int[] groupsHash)
        {
            // A client RPC also runs on a host, so the host rebuilds its list here as well.
            _linkedGroups.Clear();
            _linkedGroups.AddRange(GetGroups(groupsHash));
        }

        private List<Group> GetGroups(int[] groupsHash)
        {
            return new List<Group>(System.Array.ConvertAll(groupsHash, GroupsHandler.GetGroupFromHash));
        }
    }
}
