/*
 * Builds the construction menu as a grid of clickable images, one per buildable group, split over
 * the GroupListGridDisplayer children by category. OnOpen finds those displayers once and rebuilds
 * the grid every time; OnClose records the selected item's name and destroys every image. Because
 * each image is named after its group id, the next CreateGrid can select the same group again. A
 * left click or gamepad action asks the player builder for a ghost and closes all windows on
 * success; a right click or gamepad pin adds the recipe to the pinned recipes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling a contruction window.
    /// </summary>
    public class UiWindowConstruction : UiWindow
    {

        #region Private Fields

        private List<GroupListGridDisplayer> _groupListDisplayers;
        /// <summary>
        /// Name of the object that was selected when the window last closed; compared with group
        /// ids in CreateGrid.
        /// </summary>
        private string _lastSelected = string.Empty;

        #endregion

        #region Public Methods
        
        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Construction;
            return _uiIdentifier;
        }

        /// <summary>
        /// An event happening when the window is opened.
        /// </summary>
        public override void OnOpen()
        {
            // Update all the constructions window groups list displayers
            if (_groupListDisplayers == null || _groupListDisplayers.Count == 0)
            {
                // Filled only while the list is null or empty, so the child search happens once
                // per window instance.
                _groupListDisplayers = new List<GroupListGridDisplayer>(GetComponentsInChildren<GroupListGridDisplayer>());
            }

            CreateGrid();
            base.OnOpen();
        }

        /// <summary>
        /// An event that happening after closing an Ui window.
        /// </summary>
        public override void OnClose()
        {
            base.OnClose();

            if (EventSystem.current.currentSelectedGameObject != null)
            {
                // Read after base.OnClose but before the children are destroyed, while the
                // selected object still exists.
                _lastSelected = EventSystem.current.currentSelectedGameObject.name;
            }

            // Destroy all children of the groups list grid
            foreach (var groupListGridDisplayer in _groupListDisplayers)
            {
                // Every image is destroyed here, so the grid is always rebuilt from the current
                // unlock state on the next open.
                GameObjects.DestroyAllChildren(groupListGridDisplayer.gameObject, false);
            }
        }

        #endregion

        #region Private Methods

        private void CreateGrid()
        {
            List<GroupConstructible> groups = GroupsHandler.GetGroupsConstructible();

            GroupInfosDisplayerBlocksSwitches groupInfosDisplayerBlocksSwitches = new GroupInfosDisplayerBlocksSwitches { showDescription = true, showRecipe = true, showUnits = true, showMultipliers = true};
            // Read once per rebuild rather than inside the loop; the setting shows every group
            // regardless of its unlock state.
            bool everythingunlcoked = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();
            bool needCleanChip = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment().GetHasCleanConstructionChip();

            // Loop for each of the groups list grid displayer
            bool firstItemToSelect = true;
            // Each group is checked against every displayer, so a group only appears in the
            // displayer whose category equals its own.
            foreach (var groupListGridDisplayer in _groupListDisplayers)
            {
                var gridLayoutGroup = groupListGridDisplayer.GetComponent<GridLayoutGroup>();
                groupListGridDisplayer.HideTitle();

                // Loop for each groups that are considered as constructibles
                foreach (GroupConstructible groupToDisplay in groups)
                {
                    // filters by category
                    if (groupToDisplay.GetGroupCategory() != groupListGridDisplayer.groupCategory)
                    {
                        continue;
                    }

                    // The title is shown once at least one group matches the category, even when
                    // that group is then hidden by the checks below.
                    groupListGridDisplayer.SetTitle();

                    // Check if that group is considered as unlocked to show
                    bool groupIsUnlockedByUsuallyUnlock = groupToDisplay.GetUnlockingInfos().GetIsUnlocked();
                    bool groupGloballyUnlocked = groupToDisplay.GetIsGloballyUnlocked();
                    // Any one of three sources is enough: the group's own unlocking, the
                    // everything-unlocked setting, or global unlocking.
                    bool willDisplayGroup = groupIsUnlockedByUsuallyUnlock || everythingunlcoked || groupGloballyUnlocked;
                    if (!willDisplayGroup)
                    {
                        continue;
                    }

                    // With the clean construction chip, a group is hidden once its next tier is
                    // unlocked, so only the highest unlocked tier of a chain shows. Example: with
                    // T1 and T2 unlocked and T3 locked, T1 is skipped and T2 is shown.
                    if (needCleanChip && groupToDisplay.GetNextTierGroup() != null && groupToDisplay.GetNextTierGroup().GetUnlockingInfos().GetIsUnlocked())
                    {
                        continue;
                    }

                    // Add a new image to the groups list grid displayer grid layout group
                    var imageObject = new GameObject(groupToDisplay.id);
                    var imagesView = imageObject.AddComponent<Image>();
                    imagesView.sprite = groupToDisplay.GetImage();

                    // Hover show
                    // Show the group infos on hover
                    imageObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(groupToDisplay, groupInfosDisplayerBlocksSwitches);

                    // Hover increase
                    imageObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();

                    // Fix scrollrect
                    imageObject.AddComponent<EventFixScrollRect>();

                    // Gamepad activation and pinning go through the same Construct and
                    // AddPinedRecipe paths as mouse clicks.
                    imageObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnImageClickedViaGamepad, groupToDisplay, pinCallback: OnImagePinnedViaGamepad);

                    // Add pointer down
                    EventsHelpers.AddTriggerEvent(imageObject, EventTriggerType.PointerDown, OnImageClicked, groupToDisplay);

                    // Add the image object as a child of the grid
                    imageObject.transform.SetParent(gridLayoutGroup.transform);
                    // Scale is reset to 1 after parenting, so the image keeps its size under the
                    // grid.
                    imagesView.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                    imageObject.SetActive(true);

                    // associate the select option
                    if (firstItemToSelect || string.CompareOrdinal(_lastSelected, groupToDisplay.id) == 0)
                    {
                        // The first shown image is selected, and a later image whose id matches
                        // _lastSelected is selected again; since the last call wins, the group
                        // selected at the previous close keeps the focus.
                        Managers.GetManager<WindowsGamepadHandler>().SelectForController(imageObject, pin: Managers.GetManager<CanvasPinedRecipes>().GetIsPinPossible());
                        firstItemToSelect = false;
                    }
                }
            }
        }

        #endregion

        #region Events

        private void OnImageClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            // The cast holds because only GroupConstructible instances are registered as event
            // data in CreateGrid.
            var groupConstructible = (GroupConstructible)eventTriggerCallbackData.group;

            if (eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Left)
            {
                Construct(groupConstructible);
            }
            else if (eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Right)
            {
                Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(eventTriggerCallbackData.group);
            }
        }

        private void OnImageClickedViaGamepad(WorldObject worldObject, Group group, int referenceInt)
        {
            var groupConstructible = (GroupConstructible)group;
            Construct(groupConstructible);
        }

        private void OnImagePinnedViaGamepad(WorldObject worldObject, Group group, int referenceInt)
        {
            Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(group);
        }

        private void Construct(GroupConstructible groupConstructible)
        {
            // The window closes only when the builder accepts the ghost; on failure it stays open.
            bool successfullyCrafted = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBuilder().SetNewGhost(groupConstructible);

            if (successfullyCrafted)
            {
                CloseAll();
            }
        }

        #endregion
    }
}
