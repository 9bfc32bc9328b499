/*
 * Wraps an item group's data asset, exposing its flags. Linked groups are resolved through
 * GroupsHandler by id, so the registry must be filled first.
 */
namespace SpaceCraft
{
    public class GroupItem : Group
    {
        private GroupDataItem _groupDataItem;

        public GroupItem(GroupDataItem groupDataItem) : base(groupDataItem)
        {
            _groupDataItem = groupDataItem;
        }

        public bool GetHideInCrafter() => _groupDataItem.hideInCrafter;
        public bool GetCantBeDestroyed() => _groupDataItem.cantBeDestroyed;
        public bool GetCanBePickedUpFromWorldByDrones() => _groupDataItem.canBePickedUpFromWorldByDrones;
        /// <summary>
        /// Checks membership in the asset's list, so an empty list means the item can be crafted
        /// nowhere.
        /// </summary>
        public bool CanBeCraftedIn(DataConfig.CraftableIn craftableIn) => _groupDataItem.craftableInList.Contains(craftableIn);

        public GroupItem GetGrowableGroup()
        {
            // Null when no growable group is set or its id is unregistered; the cast throws if
            // that id maps to a non-item group.
            return _groupDataItem.growableGroup == null ? null : (GroupItem)GroupsHandler.GetGroupViaId(_groupDataItem.growableGroup.id);
        }

        public Group GetUnlocksGroup()
        {
            return _groupDataItem.unlocksGroup == null ? null : GroupsHandler.GetGroupViaId(_groupDataItem.unlocksGroup.id);
        }
    }
}
