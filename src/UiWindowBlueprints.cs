using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// Window for decoding blueprint chips. OnOpen resolves the generic chip group, takes the
    /// active player's backpack inventory, counts "specific" chips (items whose group unlocks
    /// another group), and only then builds the display, because HandleDisplay reads that count.
    /// Decoding uses a specific chip when one exists, otherwise spends a generic chip on a random
    /// unlockable group, otherwise shows a warning. Every decode ends by closing all windows.
    /// </summary>
    public class UiWindowBlueprints : UiWindow
    {
        public GameObject containerNeverUnlocked;
        public GameObject containerList;
        public GroupData groupBlueprint;
        public GridLayoutGroup containerChipsGrid;
        public List<GroupData> giveWhenAllUnlocked;
        public GameObject buttonsSwitch;
        public GameObject gamepadButtonDecode;
        public InputActionReference inputDecode;
        public GroupData biodomeGroup;

        /// <summary>
        /// Group of the generic chip, resolved from groupBlueprint on every open.
        /// </summary>
        private Group groupChip;
        /// <summary>
        /// Number of inventory items whose group unlocks another group; refreshed on every open.
        /// </summary>
        private int specificChipsNumber;
        /// <summary>
        /// The last such item met while scanning the inventory, so it is the one a decode consumes.
        /// </summary>
        private Group lastSpecificChipFound;
        private Inventory playerInventory;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Blueprints;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            groupChip = GroupsHandler.GetGroupViaId(groupBlueprint.id);
            playerInventory = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();
            SetSpecificChipsData();
            HandleDisplay();
            ShowBiomassButtons();
            base.OnOpen();
        }

        public override void OnClose()
        {
            base.OnClose();
            // The decode button is only active when HandleDisplay subscribed the input, so the
            // unsubscribe here stays paired with that subscribe.
            if (gamepadButtonDecode.activeSelf)
            {
                gamepadButtonDecode.SetActive(false);
                inputDecode.action.performed -= OnDecodeBlueprint;
            }
        }

        private void OnDecodeBlueprint(InputAction.CallbackContext context)
        {
            DecodeBlueprint();
        }

        private void HandleDisplay()
        {
            // Generic and specific chips are added together; for example, 2 generic plus 1
            // specific gives 3 icons.
            var totalChipNumber = playerInventory.GetWorldObjectsOfGroup(groupChip).Count;
            totalChipNumber += specificChipsNumber;
            if (totalChipNumber > 0)
            {
                containerNeverUnlocked.SetActive(false);
                containerList.SetActive(true);

                GameObjects.DestroyAllChildren(containerChipsGrid.gameObject, false);

                for (int i = 0; i < totalChipNumber; i++)
                {
                    // Breaks when i reaches 6, so at most six icons are drawn however many chips
                    // are held.
                    if (i > 5)
                    {
                        break;
                    }
                    var chipObj = new GameObject("ImageChip");
                    var image = chipObj.AddComponent<Image>();
                    image.sprite = groupBlueprint.icon;
                    chipObj.transform.SetParent(containerChipsGrid.transform);
                    // SetParent keeps the world transform by default, which can alter local scale,
                    // so scale is reset to 1 afterwards.
                    chipObj.transform.localScale = new Vector3(1f, 1f, 1f);
                }

                gamepadButtonDecode.SetActive(true);
                // Subscribed once per open with chips; OnClose removes it.
                inputDecode.action.performed += OnDecodeBlueprint;
            }
            else
            {
                containerNeverUnlocked.SetActive(true);
                containerList.SetActive(false);
            }
        }

        private void ShowBiomassButtons()
        {
            // The switch buttons appear when a biodome exists in the world or biomass is above
            // zero.
            buttonsSwitch.SetActive(WorldObjectsHandler.Instance.HasObjectInWorldObjects(biodomeGroup, false) || Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Biomass).GetValue() > 0f);
        }

        public void DecodeBlueprint()
        {
            containerNeverUnlocked.SetActive(false);
            containerList.SetActive(false);

            // A random group is fetched even when a specific chip will be used instead.
            var randomInsideList = Managers.GetManager<UnlockingHandler>().GetUnlockableGroup();
            if (specificChipsNumber > 0)
            {
                Managers.GetManager<UnlockingHandler>().PlayAudioOnDecode();
                // For example, with two different specific chips held, the one later in the
                // inventory list is removed first and its target group is unlocked.
                InventoriesHandler.Instance.RemoveItemsFromInventory(new List<Group> { lastSpecificChipFound }, playerInventory);
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(((GroupItem)lastSpecificChipFound).GetUnlocksGroup());
            }
            else if (randomInsideList != null)
            {
                Managers.GetManager<UnlockingHandler>().PlayAudioOnDecode();
                InventoriesHandler.Instance.RemoveItemsFromInventory(new List<Group> { groupChip }, playerInventory);
                // Only reached with no specific chips; a null result from UnlockingHandler means
                // nothing is left to unlock, and then no chip is removed.
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(randomInsideList);
            }
            else
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_warn_no_more_chip_to_unlock", 3f);
            }

            // Runs on all three paths, which in turn triggers OnClose.
            CloseAll();
        }

        private void SetSpecificChipsData()
        {
            specificChipsNumber = 0;
            lastSpecificChipFound = null;
            foreach (var worldObject in playerInventory.GetInsideWorldObjects())
            {
                // Counted per world object, so two copies of the same chip count as two.
                if (worldObject.GetGroup() is GroupItem && ((GroupItem)worldObject.GetGroup()).GetUnlocksGroup() != null)
                {
                    var specificChip = (GroupItem)worldObject.GetGroup();
                    specificChipsNumber++;
                    lastSpecificChipFound = specificChip;
                }
            }
        }
    }
}
