/*
 * Shows the recipes a given crafter can make as a grid of images and crafts the clicked one.
 * SetCrafter stores the crafter and whether crafting is allowed, then rebuilds the grid; it must
 * run before any click, because Craft and the grid filter read the stored crafter. Left clicks and
 * gamepad actions craft, right clicks and gamepad pins add the recipe to the pinned recipes.
 * Rocket and drone crafters build into the world, every other crafter into the player's inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling a craft window.
    /// </summary>
    public class UiWindowCraft : UiWindow
    {
        #region Fields / Properties

        /// <summary>
        /// Layout to display the recipes
        /// </summary>
        public GridLayoutGroup grid;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by SetCrafter; decides which recipes are listed and whether crafting goes to the
        /// world or the inventory.
        /// </summary>
        private ActionCrafter sourceCrafter;
        /// <summary>
        /// When false, crafting only happens with everything unlocked.
        /// </summary>
        private bool canCraft;
        /// <summary>
        /// The item last crafted through the inventory path while the window closed; used to detect
        /// the same item being crafted twice in a row.
        /// </summary>
        private Group previousGroupCrafted;

        #endregion

        #region Public Methods
        
        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Craft;
            return _uiIdentifier;
        }

        /// <summary>
        /// An event happening when the window is opened.
        /// </summary>
        public override void OnOpen()
        {
            base.OnOpen();
        }

        public void SetCrafter(ActionCrafter _crafter, bool _canCraft)
        {
            sourceCrafter = _crafter;
            canCraft = _canCraft;

            // The grid depends on the crafter, so it is rebuilt on every SetCrafter call.
            CreateGrid();
        }

        #endregion

        #region Private Methods

        private void CreateGrid()
        {
            // destroy all the previous children
            GameObjects.DestroyAllChildren(grid.gameObject, false);

            // All item groups are scanned, and the three checks below keep only those shown for
            // this crafter.
            var allItems = GroupsHandler.GetGroupsItem();

            // Loop for each groups considered as craftable
            GroupInfosDisplayerBlocksSwitches groupInfosDisplayerBlocksSwitches = new GroupInfosDisplayerBlocksSwitches { showDescription = true, showRecipe = true, showMultipliers = true, showInfos = true, showIngredientsFromEquipment = true};

            bool everythingunlocked = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();

            foreach (var groupItem in allItems)
            {
                // Check if that group is considered as unlocked to show
                if (!(groupItem.GetUnlockingInfos().GetIsUnlocked() || everythingunlocked || groupItem.GetIsGloballyUnlocked())) continue;

                // Groups flagged as hidden in crafters stay listed only when everything is
                // unlocked.
                if (groupItem.GetHideInCrafter() && !everythingunlocked) continue;

                // Filters by the identifier of the crafter that opened the window, so each crafter
                // lists only its own recipes.
                if (!groupItem.CanBeCraftedIn(sourceCrafter.GetCrafterIdentifier())) continue;

                // Add a new image to the grid layout group
                var imageObject = new GameObject();
                var imagesView = imageObject.AddComponent<Image>();
                imagesView.sprite = groupItem.GetImage();

                // Hover show
                // Show the group infos on hover
                imageObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(groupItem, groupInfosDisplayerBlocksSwitches);

                // Hover increase
                imageObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();

                // Add pointer down
                EventsHelpers.AddTriggerEvent(imageObject, EventTriggerType.PointerDown, OnImageClicked, groupItem);

                // Add gamepad action
                imageObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnImageClickedViaGamepad, groupItem, pinCallback: OnImagePinnedViaGamepad);

                // Add the image object as a child of the grid
                imageObject.transform.SetParent(grid.transform);
                // Scale is reset to 1 after parenting, so the image keeps its size under the grid.
                imagesView.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                imageObject.SetActive(true);

                // Called for each image in turn, unlike the construction window, which selects
                // only one.
                Managers.GetManager<WindowsGamepadHandler>().SelectForController(imageObject, false, pin: Managers.GetManager<CanvasPinedRecipes>().GetIsPinPossible());
            }
        }

        #endregion

        #region Events

        private void OnImageClicked(EventTriggerCallbackData _eventTriggerCallbackData)
        {
            if (_eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Left)
            {
                // The cast holds because only GroupItem instances from GroupsHandler.GetGroupsItem
                // are registered in CreateGrid.
                Craft((GroupItem)_eventTriggerCallbackData.group);
            }
            else if (_eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Right)
            {
                Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(_eventTriggerCallbackData.group);
            }
        }
        
        private void OnImageClickedViaGamepad(WorldObject _worldObject, Group _group, int itemIndex)
        {
            Craft((GroupItem)_group);
        }

        private void OnImagePinnedViaGamepad(WorldObject worldObject, Group group, int referenceInt)
        {
            Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(group);
        }

        private void Craft(GroupItem _group)
        {
            bool isCreativeMode = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();
            // Creative mode overrides a crafter that may not craft, so either condition allows the
            // craft.
            if (!canCraft && !isCreativeMode)
            {
                return;
            }

            // craft in world
            PlayerMainController playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // Only these two crafter identifiers create the object in the world; any other one
            // goes to the inventory branch.
            if (sourceCrafter.GetCrafterIdentifier() == DataConfig.CraftableIn.CraftRocket || sourceCrafter.GetCrafterIdentifier() == DataConfig.CraftableIn.CraftDroneT1)
            {
                bool successfullyCrafted = CraftManager.TryToCraftInWorld(sourceCrafter, playerMainController, _group);
                if (successfullyCrafted)
                {
                    // Holding the accessibility key keeps the window open after a success, so the
                    // player can craft again without reopening it.
                    if (!playerMainController.GetPlayerInputDispatcher().IsPressingAccessibilityKey())
                    {
                        CloseAll();
                        return;
                    }
                }
            }
            // craft in inventory
            else
            {
                bool successfullyCrafted = CraftManager.TryToCraftInInventory(sourceCrafter, playerMainController, _group);
                if (successfullyCrafted)
                {
                    if (!playerMainController.GetPlayerInputDispatcher().IsPressingAccessibilityKey())
                    {
                        // The hint shows only on a mouse-and-keyboard setup and only when the item
                        // just crafted equals the last one crafted with a closing craft, such as
                        // crafting the same item on two openings in a row.
                        if (_group == previousGroupCrafted && !GamepadConfig.Instance.GetIsUsingController())
                        {
                            Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Infos_chain_craft", 3f);
                        }
                        // Updated only on this closing path, so crafts made while holding the
                        // accessibility key do not change it.
                        previousGroupCrafted = _group;

                        CloseAll();
                        return;
                    }
                }
            }
        }

        #endregion
    }
}
