using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Opens a container or machine: its inventory beside the player's backpack, with the group it
    /// is loading (what a machine makes) when it has one.
    /// </summary>
    public class ActionOpenable : Actionnable
    {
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
            UiWindowContainer windowContainer = (UiWindowContainer)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Container);
            windowContainer.SetInventories(playerInventory, inventory, GetComponentInParent<WorldObjectFromScene>() != null);
            windowContainer.SetGroupLoading(_groupLoading != null, _groupLoading != null ? GroupsHandler.GetGroupViaId(_groupLoading.id) : null, true);
        }

        public override void OnHover()
        {
            _hudHandler.DisplayCursorText(TextHoverId);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            _hudHandler.CleanCursorTextIfCode(TextHoverId);
            base.OnHoverOut();
        }
    }
}
