/*
 * Empties the parent proxy's inventory when the player acts, destroying every item, with a short
 * camera shake; hover shows the prompt and gamepad hint, which hover-out or destroy clears.
 */
namespace SpaceCraft
{
    public class ActionDestroyInventory : Actionnable
    {
        public override void OnAction()
        {
            // The inventory arrives through a callback, so the shake and base.OnAction run only
            // there, and only when it held at least one item.
            GetComponentInParent<InventoryAssociatedProxy>().GetInventory((inventory, worldObject) =>
            {
                if (inventory.GetInsideWorldObjects().Count == 0)
                {
                    return;
                }

                InventoriesHandler.Instance.RemoveAndDestroyAllItemsFromInventory(inventory);
                Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCameraShake().SetShaking(true, 0.06f, 0.2f);
                base.OnAction();
            });
        }

        public override void OnHover()
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_action_destroy_inventory");
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible("DestroyInventory", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Hover-out reuses the destroy cleanup so both clear the same prompt and hint.
            OnDestroy();
            base.OnHoverOut();
        }

        void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_action_destroy_inventory");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("DestroyInventory", false);
            }
        }
    }
}
