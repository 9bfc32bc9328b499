/*
 * Data asset for item groups: where they can be crafted, crafter and destruction flags, drone
 * pickup, and the groups they grow into or unlock.
 */
using System.Collections.Generic;

namespace SpaceCraft
{
    public class GroupDataItem : GroupData
    {
        public List<DataConfig.CraftableIn> craftableInList = new List<DataConfig.CraftableIn>();
        public bool hideInCrafter;
        public bool cantBeDestroyed;
        public bool canBePickedUpFromWorldByDrones;
        public GroupDataItem growableGroup;
        public GroupData unlocksGroup;
    }
}
