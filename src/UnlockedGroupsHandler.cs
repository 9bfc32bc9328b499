/*
 * Holds the groups unlocked for everyone, whatever the world units, as stable hash codes in a
 * networked list. The component becomes the static Instance when it spawns. On destroy, it clears
 * Instance only if Instance is still this component. UnlockGroupGlobally adds a group at most once
 * and may show the new-unlockable popup. GetGloballyUnlockedGroups turns the hashes back into
 * groups through GroupsHandler.
 */
using System.Collections.Generic;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Groups unlocked for everyone whatever the world units (game settings, blueprints, story events), shared with the clients.
    /// </summary>
    public class UnlockedGroupsHandler : NetworkBehaviour
    {
        public static UnlockedGroupsHandler Instance;

        private NetworkList<int> _globallyUnlockedGroups;

        private void Awake()
        {
            // Created in Awake, so the list exists before the object is spawned.
            _globallyUnlockedGroups = new NetworkList<int>();
        }

        public override void OnNetworkSpawn()
        {
            Instance = this;
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void UnlockGroupGlobally(Group group, bool showPopup = true, bool forceDisplayImmediate = false)
        {
            // Null groups and ones already present are ignored. Each hash is therefore held once,
            // and the popup appears only on the first unlock.
            if (group == null || _globallyUnlockedGroups.Contains(group.stableHashCode))
            {
                return;
            }
            _globallyUnlockedGroups.Add(group.stableHashCode);
            // A session without popups (no interface) unlocks all the same.
            PopupsHandler popupsHandler = Managers.GetManager<PopupsHandler>();
            if (showPopup && popupsHandler != null)
            {
                popupsHandler.PopNewUnlockable(group, forceDisplayImmediate);
            }
        }

        public bool IsGloballyUnlocked(Group group) => _globallyUnlockedGroups.Contains(group.stableHashCode);

        public List<Group> GetGloballyUnlockedGroups()
        {
            List<Group> groups = new List<Group>();
            foreach (int hash in _globallyUnlockedGroups)
            {
                groups.Add(GroupsHandler.GetGroupFromHash(hash));
            }
            return groups;
        }
    }
}
