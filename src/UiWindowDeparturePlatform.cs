/*
 * Shows the ending choices of a departure platform. SetInventoryDeparturePlatform stores the
 * platform's inventory source and the platform, then HandleDisplay hides every ending button and
 * shows only those whose conditions are met: the story event for the destroyed device, a token
 * count with a set of items, or a number of warden keys. The inventory checks run in the inventory
 * callback. The launch methods start the chosen ending on the stored platform, so they need
 * SetInventoryDeparturePlatform first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling a departure platform window.
    /// </summary>
    public class UiWindowDeparturePlatform : UiWindow
    {
        #region Fields / Properties

        public GameObject buttonSentinel;

        public GameObject buttonRiley;

        public GameObject buttonWardens;

        public GameObject deviceNotDestroyedContainer;

        /// <summary>
        /// Group counted for the warden ending; wardenKeysRequired copies of it must be in the
        /// inventory.
        /// </summary>
        public GroupData groupWardenKey;

        public int wardenKeysRequired;

        public StoryEventData explosionStoryEventData;
        public int requiredTerraTokensForRiley;
        /// <summary>
        /// Every group listed here must be in the inventory, together with enough tokens, before
        /// the Riley ending is shown.
        /// </summary>
        public System.Collections.Generic.List<GroupData> requiredItemsForRiley;

        #endregion

        #region Private / Protected Fields

        private InventoryAssociated _inventoryAssociated;
        private MachineDeparturePlatform _platform;

        #endregion

        #region Public Methods

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.DeparturePlatform;
            return _uiIdentifier;
        }

        public void SetInventoryDeparturePlatform(InventoryAssociated inventoryAssociated, MachineDeparturePlatform platform)
        {
            _inventoryAssociated = inventoryAssociated;
            _platform = platform;
            // The display is computed once per call; it does not follow later inventory changes.
            HandleDisplay();
        }

        #endregion

        #region Private Methods

        private void HandleDisplay()
        {
            bool buttonSelected = false;
            bool hasDestroyedWardenDevice = Managers.GetManager<StoryEventsHandler>().EventHasBeenTriggered(explosionStoryEventData);

            // The notice is visible exactly while the explosion story event has not been
            // triggered.
            deviceNotDestroyedContainer.SetActive(!hasDestroyedWardenDevice);

            // The gamepad select button is turned off first and turned on again only when a button
            // was selected below.
            Managers.GetManager<WindowsGamepadHandler>().SetSelectButtonActive(false);

            // All three buttons are hidden before the checks, so only the endings that pass are
            // visible.
            buttonSentinel.SetActive(false);
            buttonRiley.SetActive(false);
            buttonWardens.SetActive(false);

            if (hasDestroyedWardenDevice)
            {
                buttonSentinel.SetActive(true);

                if (GamepadConfig.Instance.GetIsUsingController())
                {
                    buttonSentinel.GetComponent<Selectable>().Select();
                    buttonSelected = true;
                }
            }

            _inventoryAssociated.GetInventory(inventory =>
            {
                // Riley needs the destroyed device as well as the tokens; the items are checked
                // only when both hold.
                bool canGetRiley = hasDestroyedWardenDevice
                    && TokensHandler.Instance.GetTokensNumber() >= requiredTerraTokensForRiley;

                if (canGetRiley)
                {
                    var requiredItems = new System.Collections.Generic.List<Group>();
                    foreach (var data in requiredItemsForRiley)
                    {
                        requiredItems.Add(GroupsHandler.GetGroupViaId(data.id));
                    }

                    buttonRiley.SetActive(inventory.ContainsItems(requiredItems));

                    if (buttonRiley.activeSelf && GamepadConfig.Instance.GetIsUsingController())
                    {
                        buttonRiley.GetComponent<Selectable>().Select();
                        buttonSelected = true;
                    }
                }

                var requiredKeyItems = new System.Collections.Generic.List<Group>();
                // The same group is added once per required key, so with 3 required the check
                // looks for three copies.
                for (int i = 0; i < wardenKeysRequired; i++)
                {
                    requiredKeyItems.Add(GroupsHandler.GetGroupViaId(groupWardenKey.id));
                }

                buttonWardens.SetActive(inventory.ContainsItems(requiredKeyItems));

                if (buttonWardens.activeSelf && GamepadConfig.Instance.GetIsUsingController())
                {
                    // Selections run in the order sentinel, Riley, wardens, and each one replaces
                    // the previous, so on a controller the warden ending gets the focus when it is
                    // available.
                    buttonWardens.GetComponent<Selectable>().Select();
                    buttonSelected = true;
                }

                if (GamepadConfig.Instance.GetIsUsingController() && buttonSelected)
                {
                    Managers.GetManager<WindowsGamepadHandler>().SetSelectButtonActive(true);
                }
            });
        }

        #endregion

        #region Events

        public void LaunchEndingSentinel()
        {
            // Uses the platform stored by SetInventoryDeparturePlatform, which must have been
            // called first.
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.Sentinel);
        }

        public void LaunchEndingRiley()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.Riley);
        }

        public void LaunchEndingWardens()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.Wardens);
        }


        #endregion
    }
}
