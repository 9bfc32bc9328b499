/*
 * Opens a container's window when the player acts on it. OnAction fetches the inventory in one of
 * two ways: a client uses the InventoryAssociatedProxy in a parent when there is one, while the
 * server, or an object without that proxy, reads it from InventoryAssociated directly. Both ways
 * end in OpenInventories, which opens the window of uiType and fills it with the backpack, this
 * inventory, the loading group and the setting row. Hovering in and out shows and clears the open
 * prompt, then runs the base effects.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Opens a container or machine: its inventory beside the player's backpack, with the group it
    /// is loading (what a machine makes) when it has one.
    /// </summary>
    public class ActionOpenable : Actionnable
    {
        [Tooltip("The container window to open: a machine with a window of its own (DNA extractor, synthetizer) opens that one")]
        public DataConfig.UiType uiType = DataConfig.UiType.Container;
        [Tooltip("The setting row shown for the object's SettingProxy, if any")]
        public DataConfig.UiSettingType uiSettingType;

        private const string TextHoverId = "UI_Open";
        private GroupData _groupLoading;

        public GroupData GetGroupLoading()
        {
            return _groupLoading;
        }

        public void SetGroupLoading(GroupData groupLoading)
        {
            _groupLoading = groupLoading;
        }

        public override void OnAction()
        {
            InventoryAssociatedProxy inventoryAssociatedProxy = GetComponentInParent<InventoryAssociatedProxy>();
            if (inventoryAssociatedProxy != null && !NetworkManager.Singleton.IsServer)
            {
                inventoryAssociatedProxy.GetInventory((inventory, worldObject) => OpenInventories(inventory));
                return;
            }
            GetComponentInParent<InventoryAssociated>().GetInventory(OpenInventories);
        }

        private void OpenInventories(Inventory inventory)
        {
            Inventory playerInventory = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();
            UiWindowContainer windowContainer = (UiWindowContainer)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(uiType);
            // The third argument tells the window whether a WorldObjectFromScene sits in a parent
            // of this object.
            windowContainer.SetInventories(playerInventory, inventory, GetComponentInParent<WorldObjectFromScene>() != null);
            // The group is looked up again by its id, so the window gets the registered Group
            // rather than the stored GroupData; with no loading group it gets false and null.
            windowContainer.SetGroupLoading(_groupLoading != null, _groupLoading != null ? GroupsHandler.GetGroupViaId(_groupLoading.id) : null, true);
            SettingProxy settingProxy = GetComponentInParent<SettingProxy>();
            // Without a SettingProxy in a parent, the window is given 0 as the current setting.
            windowContainer.SetSettingsData(setting => settingProxy.SetSetting(setting), settingProxy != null ? settingProxy.GetSetting() : 0, uiSettingType);
        }

        public override void OnHover()
        {
            _hudHandler.DisplayCursorText(TextHoverId);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Clears only if the cursor still shows this prompt, so a text set since by another
            // target stays.
            _hudHandler.CleanCursorTextIfCode(TextHoverId);
            base.OnHoverOut();
        }
    }
}
