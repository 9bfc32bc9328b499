/*
 * Opens the group selector window for an object's inventory, set up as an auto-crafter or
 * ore-extractor view according to inspector flags. OnAction finds the WorldObject and inventory in
 * the parents. It reads the inventory directly on the server or when no proxy exists, and
 * otherwise goes through the proxy. OpenInventories then pairs that inventory with the player's
 * backpack in the window. Awake picks the hover text and gamepad hint from the flags; hover shows
 * them, and hover-out or destruction clears them.
 */
using System.Collections.Generic;

namespace SpaceCraft
{
    public class ActionGroupSelector : Actionnable
    {
        public bool isAutoCrafter = false;
        public bool isOreExtractor = false;
        public List<GroupData> oreList;
        string _textHoverId;
        string _gamepadHint;


        void Awake()
        {
            // isAutoCrafter takes priority when both flags are set. The auto-crafter gets no
            // gamepad hint, so _gamepadHint stays null; with neither flag set, both strings stay
            // null.
            if (isAutoCrafter)
                _textHoverId = "AutoCrafter_use";
            else if (isOreExtractor)
            {
                _textHoverId = "UI_Open";
                _gamepadHint = "Open";
            }
        }

        public override void OnAction()
        {
            WorldObjectAssociated worldObjectAsso = GetComponentInParent<WorldObjectAssociated>();
            if(worldObjectAsso == null)
                return;

            //owner
            InventoryAssociated inventoryAsso = GetComponentInParent<InventoryAssociated>();
            if (inventoryAsso == null)
                return;

            //client
            InventoryAssociatedProxy inventoryAssoProxy = GetComponentInParent<InventoryAssociatedProxy>();
            // Direct path: the WorldObject is read from the associated component when the
            // inventory callback fires.
            if (inventoryAssoProxy == null || Unity.Netcode.NetworkManager.Singleton.IsServer)
            {
                inventoryAsso.GetInventory(inventory =>
                {
                    OpenInventories(inventory, worldObjectAsso.GetWorldObject());
                });

                return;
            }

            // Client path: the proxy's callback supplies both the inventory and the WorldObject.
            if (inventoryAssoProxy != null)
                inventoryAssoProxy.GetInventory(OpenInventories);
        }

        void OpenInventories(Inventory objectInventory, WorldObject worldObject)
        {
            Inventory playerInventory = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();

            // The returned window is cast to UiWindowGroupSelector, and it receives the parents'
            // linked-groups proxy before the two inventories.
            UiWindowGroupSelector windowGroupSelector = (UiWindowGroupSelector)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.GroupSelector);
            windowGroupSelector.SetGroupSelectorWorldObject(GetComponentInParent<LinkedGroupsProxy>());
            windowGroupSelector.SetInventories(playerInventory, objectInventory, false);
            
            // The two checks are independent, so both setups run when both flags are set.
            if (isAutoCrafter)
                windowGroupSelector.OnOpenAutoCrafter();
            if(isOreExtractor)
                windowGroupSelector.OnOpenOreExtractor(oreList);

        }

        public override void OnHover()
        {
            // Cursor text is shown only when not on a controller, while the gamepad hint is set
            // either way.
            if(!GamepadConfig.Instance.GetIsUsingController())
                _hudHandler.DisplayCursorText(_textHoverId);
            GamepadConfig.Instance.SetGamepadHintButtonVisible(_gamepadHint, true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Reuses OnDestroy's cleanup to clear the cursor text and hint.
            OnDestroy();
            base.OnHoverOut();
        }

        public void AddGroupToList(GroupData _groupData)
        {
            // Appends to the serialized oreList, which OpenInventories later passes to the window.
            oreList.Add(_groupData);
        }

        void OnDestroy()
        {
            // Clears the cursor text only if it still shows this component's code, leaving text
            // set by another actionable alone.
            _hudHandler.CleanCursorTextIfCode(_textHoverId);
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible(_gamepadHint, false);
            }
        }

        
    }
}
