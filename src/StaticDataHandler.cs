/*
 * Builds every runtime group at load from the GroupData assets under the Resources groups folder.
 * Item data is wrapped as GroupItem and constructible data as GroupConstructible. The whole list
 * is then handed to GroupsHandler, replacing what it held.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class StaticDataHandler : MonoBehaviour
    {
        public const string GroupsDataFolder = "GroupsData/";

        /// <summary>
        /// Builds the groups from the group data assets: items, constructibles.
        /// </summary>
        public void LoadStaticData()
        {
            List<Group> groups = new List<Group>();
            foreach (GroupData groupData in Resources.LoadAll<GroupData>(GroupsDataFolder))
            {
                // Assets of any other GroupData subtype are skipped and produce no group.
                if (groupData is GroupDataItem groupDataItem)
                {
                    groups.Add(new GroupItem(groupDataItem));
                }
                else if (groupData is GroupDataConstructible groupDataConstructible)
                {
                    groups.Add(new GroupConstructible(groupDataConstructible));
                }
            }
            GroupsHandler.SetAllGroups(groups);
        }
    }
}
