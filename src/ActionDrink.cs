/*
 * Lets the player drink from this object only while the equipment inventory holds the water filter
 * group. Hover and action both run CanDrink first, so without the filter there is neither prompt
 * nor drink; the mouse-only prompt floats 1.5 units along the aim ray, and hover-out or destroy
 * hides it along with the gamepad hint.
 */
namespace SpaceCraft
{
    public class ActionDrink : Actionnable
    {
        public int drinkValue;

        public GroupData groupDataWaterFilter;

        /// <summary>
        /// These statics are separate from ActionDisplayTextAndTerraValu's but resolved the same
        /// way, once, by the first InitIfNeeded.
        /// </summary>
        static TextWorldDisplayer textWorldDisplayer;
        static PlayerMainController playerSource;
        static UnityEngine.GameObject cameraGameObject;

        private void InitIfNeeded()
        {
            if (playerSource == null)
            {
                playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                textWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer();
                cameraGameObject = playerSource.gameObject.GetComponentInChildren<UnityEngine.Camera>().gameObject;
            }
        }

        public override void OnAction()
        {
            InitIfNeeded();

            if (!CanDrink())
            {
                return;
            }

            // drinkValue goes to the gauges handler unchanged.
            playerSource.GetGaugesHandler().Drink(drinkValue);
        }

        public override void OnHover()
        {
            InitIfNeeded();
            if (!CanDrink())
            {
                return;
            }


            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                string finalString = Localization.GetLocalizedString("UI_action_drink");

                textWorldDisplayer.ShowTo(finalString, playerSource.GetAimController().GetAimRay().GetPoint(1.5f), cameraGameObject);
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Drink", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            if (GamepadConfig.Instance != null) {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Drink", false);
            }

            if (textWorldDisplayer != null)
            {
                textWorldDisplayer.Hide();
            }
        }

        private bool CanDrink()
        {
            // With no filter configured, drinking is never possible.
            if (groupDataWaterFilter == null)
            {
                return false;
            }

            // The group is resolved from the GroupData id and checked as a one-item list against
            // the equipment inventory, not the backpack.
            Group group = GroupsHandler.GetGroupViaId(groupDataWaterFilter.id);
            Inventory inventory = playerSource.GetPlayerEquipment().GetInventory();

            return inventory.ContainsItems(new System.Collections.Generic.List<Group> { group });
        }
    }
}
