/*
 * Fills a group list with candidate groups for a machine. When one is clicked, it links that
 * single group to the machine through a LinkedGroupsProxy. SetGroupSelectorWorldObject must be
 * called before any click, since the click handler uses the stored proxy. The auto-crafter path
 * lists craftable items the player may use. The ore extractor path lists the ores it is given, in
 * their order.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    /// <summary>
    /// Chooses the group a machine works on (the auto-crafter's recipe or the ore extractor's
    /// ore), beside the backpack and the machine's inventory.
    /// </summary>
    public class UiWindowGroupSelector : UiWindowContainer
    {
        public GroupList groupList;

        private LinkedGroupsProxy _linkedGroupsProxy;

        public override DataConfig.UiType GetUiIdentifier()
        {
            // Also stores the identifier in the inherited field before returning it.
            _uiIdentifier = DataConfig.UiType.GroupSelector;
            return _uiIdentifier;
        }

        public void SetGroupSelectorWorldObject(LinkedGroupsProxy linkedGroupsProxy)
        {
            _linkedGroupsProxy = linkedGroupsProxy;
        }

        public void OnOpenAutoCrafter()
        {
            bool everythingUnlocked = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();
            var groups = new List<Group>();
            foreach (GroupItem groupItem in GroupsHandler.GetGroupsItem())
            {
                // An item qualifies when it is unlocked by its world unit, by the
                // everything-unlocked setting or globally. It must also have a recipe with at
                // least one ingredient.
                if ((groupItem.GetUnlockingInfos().GetIsUnlocked() || everythingUnlocked || groupItem.GetIsGloballyUnlocked()) && groupItem.GetRecipe().GetIngredientsGroupInRecipe().Count > 0)
                {
                    groups.Add(groupItem);
                }
            }
            ShowGroups(groups);
        }

        public void OnOpenOreExtractor(List<GroupData> oreList)
        {
            var groups = new List<Group>();
            foreach (GroupData groupData in oreList)
            {
                groups.Add(GroupsHandler.GetGroupViaId(groupData.id));
            }
            ShowGroups(groups);
        }

        private void ShowGroups(List<Group> groups)
        {
            // The grid is cleared first, so switching machine type does not mix the two lists.
            groupList.ClearGrid();
            var groupInfosDisplayerBlocksSwitches = new GroupInfosDisplayerBlocksSwitches { showDescription = true, showRecipe = true };
            foreach (Group group in groups)
            {
                EventsHelpers.AddTriggerEvent(groupList.AddGroup(group, groupInfosDisplayerBlocksSwitches), EventTriggerType.PointerDown, OnGroupClicked, group);
            }
        }

        private void OnGroupClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            // Replaces any linked groups with the clicked group alone.
            _linkedGroupsProxy.SetLinkedGroups(new List<Group> { eventTriggerCallbackData.group });
            SetGroupLoading(true, eventTriggerCallbackData.group, false);
        }
    }
}
