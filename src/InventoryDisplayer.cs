/*
 * Builds a UI grid for one inventory: a slot per item, with an image, a click button and an
 * optional hover preview, then empty slots up to the inventory size. It subscribes to the
 * inventory's content-modified event and rebuilds the whole grid on every change. StopDisplay
 * removes that handler, and SetInventory calls StopDisplay first, so switching inventories leaves
 * no handler on the old one. Clicking a slot moves that item to the other inventory of the
 * enclosing container window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// Shows an inventory as one slot per item; clicking an item moves it to the other inventory
    /// of the container window it sits in.
    /// </summary>
    public class InventoryDisplayer : MonoBehaviour
    {
        /// <summary>
        /// This child is skipped when the grid is cleared, and it is only shown or hidden.
        /// </summary>
        public GameObject buttonsAndText;

        private Inventory _inventory;
        private bool _shouldShowPreview;
        private bool _showOnlyExisingItems;

        /// <summary>
        /// The preview flag adds hover info to each item slot. The last flag suppresses the empty
        /// slots.
        /// </summary>
        public void SetInventory(Inventory inventory, bool shouldShowPreview, bool hasButtonsAndText, bool showOnlyExisingItems)
        {
            StopDisplay();
            _inventory = inventory;
            _shouldShowPreview = shouldShowPreview;
            _showOnlyExisingItems = showOnlyExisingItems;
            if (buttonsAndText != null)
            {
                buttonsAndText.SetActive(hasButtonsAndText);
            }
            _inventory.inventoryContentModified += OnInventoryModified;
            RefreshContent();
        }

        public void StopDisplay()
        {
            if (_inventory != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
            }
            _inventory = null;
        }

        private void OnInventoryModified(WorldObject worldObject, bool added)
        {
            RefreshContent();
        }

        public void RefreshContent()
        {
            // The loop runs backwards because destroying a child shifts the indices of the ones
            // after it. DestroyImmediate removes the old slots before the new ones are parented in
            // the same frame.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                if (transform.GetChild(i).gameObject != buttonsAndText)
                {
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }
            }
            // After StopDisplay the grid is left empty.
            if (_inventory == null)
            {
                return;
            }

            // A single switches object is shared by every slot's hover preview.
            var groupInfosDisplayerBlocksSwitches = new GroupInfosDisplayerBlocksSwitches { showDescription = true, showRecipe = true };
            foreach (WorldObject worldObject in _inventory.GetInsideWorldObjects())
            {
                var slot = new GameObject(worldObject.GetGroup().id);
                slot.AddComponent<Image>().sprite = worldObject.GetGroup().GetImage();
                // The foreach variable is a fresh copy for each pass, so each button moves its own
                // item.
                slot.AddComponent<Button>().onClick.AddListener(() => OnItemClicked(worldObject));
                if (_shouldShowPreview)
                {
                    slot.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(worldObject.GetGroup(), groupInfosDisplayerBlocksSwitches);
                }
                slot.transform.SetParent(transform);
            }
            // Empty slots fill the rest of the grid unless only the items are listed.
            for (int i = _inventory.GetInsideWorldObjects().Count; !_showOnlyExisingItems && i < _inventory.GetSize(); i++)
            {
                // With 3 items in a size-10 inventory this adds 7 empty slots; when the items
                // reach the size, it adds none.
                new GameObject("EmptySlot").AddComponent<Image>().transform.SetParent(transform);
            }
        }

        private void OnItemClicked(WorldObject worldObject)
        {
            // The container window is looked up at click time, and the target is whichever of its
            // inventories is not this one.
            InventoriesHandler.Instance.TransferItem(_inventory, GetComponentInParent<UiWindowContainer>().GetOtherInventory(_inventory), worldObject);
        }
    }
}
