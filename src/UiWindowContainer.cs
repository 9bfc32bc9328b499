using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling a container window.
    /// </summary>
    public class UiWindowContainer : UiWindow
    {
        #region Fields / Properties

        /// <summary>
        /// Reference to display the player inventory
        /// </summary>
        public GameObject playerInventoryContainer;

        /// <summary>
        /// Reference to display the container inventory
        /// </summary>
        public GameObject containerInventoryContainer;

        /// <summary>
        /// Reference to the displayer of an Ui specific to the container (like the hover
        /// images in the incubator or in the life support for example).
        /// </summary>
        public UiShowGameObjectsOnHover uIInfosHover;

        /// <summary>
        /// Reference to the widget loading a group.
        /// </summary>
        public GroupLoadingDisplayer groupLoadingDisplayer;

        /// <summary>
        /// Reference to a special inventory displayer
        /// Should only be used in cases like not standard recipe (like TerraCapacitor).
        /// </summary>
        [Tooltip("Leave this null to use standart inventory displayer")]
        public InventoryDisplayer specialInventoryDisplayer;

        #endregion

        #region Private / Protected Fields

        private Inventory _inventoryLeft;
        /// <summary>
        /// Protected so subclasses can reach the machine's inventory directly.
        /// </summary>
        protected Inventory _inventoryRight;

        #endregion

        #region Public Methods

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Container;
            return _uiIdentifier;
        }

        /// <summary>
        /// An event happening when the window is opened.
        /// </summary>
        public override void OnOpen()
        {
            if (groupLoadingDisplayer != null)
            {
                groupLoadingDisplayer.gameObject.SetActive(false);
            }
            if (uIInfosHover != null)
            {
                uIInfosHover.gameObject.SetActive(false);
            }

            base.OnOpen();
        }

        public virtual void SetInventories(Inventory inventoryLeft, Inventory inventoryRight, bool isObjectFromScene)
        {
            _inventoryLeft = inventoryLeft;
            _inventoryRight = inventoryRight;

            // Display the player inventory
            inventoryLeft.DisplayIn(playerInventoryContainer);

            // Display the container inventory
            bool hasRightInventory = !isObjectFromScene;
            // For a scene object the buttons and text of the container inventory are hidden; only
            // items that exist are listed.
            inventoryRight.DisplayIn(containerInventoryContainer, shouldShowPreview: true, hasButtonsAndText: hasRightInventory, showOnlyExisingItems:true, specialInventoryDisplayer: specialInventoryDisplayer);

        }

        public void SetGroupLoading(bool show, Group group, bool rotate, Sprite imageToShow = null)
        {
            if (groupLoadingDisplayer == null)
            {
                return;
            }

            groupLoadingDisplayer.gameObject.SetActive(show);

            // Called even when show is false, so the displayer is updated while hidden.
            groupLoadingDisplayer.SetDisplayLoadingGroup(group, rotate, imageToShow);
        }

        public void SetSettingsData(System.Action<int> callback, int currentValue, DataConfig.UiSettingType uiSettingType)
        {
            UiContainerSetting[] uiContainerSettings = GetComponentsInChildren<UiContainerSetting>(true);

            foreach (var uiContainerSetting in uiContainerSettings)
            {
                // Every setting widget is hidden first, so only those matching uiSettingType end
                // up visible.
                uiContainerSetting.gameObject.SetActive(false);

                if (uiContainerSetting.GetSettingType() != uiSettingType)
                {
                    continue;
                }

                uiContainerSetting.gameObject.SetActive(true);
                uiContainerSetting.SetUiSettingWorldObject(callback, currentValue);
            }
        }

        /// <summary>
        /// Method used to define specifics needed infos for ui.
        /// </summary>
        public virtual void SetUsefullInfos(GameObject machine, DataConfig.CraftableIn craftableIdentifier)
        {

        }

        public void SetHoversInfosText(string localizationId)
        {
            if (uIInfosHover == null)
            {
                return;
            }
            var localizedText = uIInfosHover.GetComponentInChildren<LocalizedText>(true);
            if (localizedText == null)
            {
                return;
            }

            uIInfosHover.gameObject.SetActive(true);
            // The text is shown with its info box hidden until hover.
            uIInfosHover.SetInfosBoxVisibility(false);

            localizedText.ChangeTextId(localizationId);
            localizedText.UpdateTranslation();
        }

        public Inventory GetOtherInventory(Inventory inventory)
        {
            // Any inventory that is not the left one, including an unrelated one, gets the left
            // inventory back.
            if (inventory != _inventoryLeft)
            {
                return _inventoryLeft;
            }
            return _inventoryRight;
        }

        /// <summary>
        /// An event that happening after closing an Ui window.
        /// </summary>
        public override void OnClose()
        {
            if (_inventoryRight != null)
            {
                // Only the container side stops displaying; the left side is left as is.
                _inventoryRight.StopDisplay();
            }
            base.OnClose();
        }

        public GameObject GetContainerInventory()
        {
            return containerInventoryContainer;
        }

        #endregion
    }
}
