/*
 * Static registry of every group, rebuilt in one pass by SetAllGroups. It indexes groups by id and
 * by stable hash, and keeps separate lists of item groups and constructible groups. The getters
 * return the internal lists themselves, so callers share them and see later rebuilds.
 */
using System.Collections.Generic;

namespace SpaceCraft
{
    public static class GroupsHandler
    {
        private static Dictionary<string, Group> _groupsById = new Dictionary<string, Group>();
        private static Dictionary<int, Group> _groupsByHash = new Dictionary<int, Group>();
        private static List<GroupItem> _groupsItem = new List<GroupItem>();
        private static List<GroupConstructible> _groupsConstructible = new List<GroupConstructible>();

        public static void SetAllGroups(List<Group> groups)
        {
            // Everything is cleared first, so a second call replaces the registry rather than
            // merging into it.
            _groupsById.Clear();
            _groupsByHash.Clear();
            _groupsItem.Clear();
            _groupsConstructible.Clear();
            foreach (Group group in groups)
            {
                // For a duplicate id or hash the last group given wins the lookup, but both lists
                // still receive every group.
                _groupsById[group.id] = group;
                _groupsByHash[group.stableHashCode] = group;
                // A group of neither subtype can be found by id and hash only.
                if (group is GroupItem groupItem)
                {
                    _groupsItem.Add(groupItem);
                }
                else if (group is GroupConstructible groupConstructible)
                {
                    _groupsConstructible.Add(groupConstructible);
                }
            }
        }

        public static Group GetGroupViaId(string id)
        {
            // A null id is checked first because Dictionary throws on a null key; an unknown id
            // gives null.
            return id != null && _groupsById.TryGetValue(id, out Group group) ? group : null;
        }

        public static Group GetGroupFromHash(int hash)
        {
            return _groupsByHash.TryGetValue(hash, out Group group) ? group : null;
        }

        public static List<GroupItem> GetGroupsItem() => _groupsItem;
        public static List<GroupConstructible> GetGroupsConstructible() => _groupsConstructible;
    }
}
