/*
 * Runs a DNA synthesizer window on top of the container window: once the right inventory holds a
 * species trait, a colour A trait and a colour B trait, it shows a button that turns them into a
 * DNA sequence. SetInventories subscribes to the inventory's content changes, so the button state
 * is checked again after every added or removed item. Synthesizing removes every item in the
 * inventory, adds one DNA sequence object, then gives it a new inventory holding the removed
 * items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling a DNA synthetizer window.
    /// </summary>
    public class UiWindowDNASynthetizer : UiWindowContainer
    {
        #region Fields / Properties

        public GameObject buttonSynthetize;
        public GameObject notAllTraitsContainer;

        #endregion

        #region Private Fields

        /// <summary>
        /// The trait types that must all be present before synthesizing is offered.
        /// </summary>
        List<DataConfig.GeneticTraitType> _requiredGeneticsTraitsType = new List<DataConfig.GeneticTraitType>
        {
            DataConfig.GeneticTraitType.Species,
            DataConfig.GeneticTraitType.ColorA,
            DataConfig.GeneticTraitType.ColorB
        };

        #endregion

        #region Public Methods

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.DNASynthetizer;
            return _uiIdentifier;
        }

       public override void SetInventories(Inventory inventoryLeft, Inventory inventoryRight, bool isObjectFromScene)
        {
            // Removed first, so a window opened again on the same inventory listens once.
            inventoryRight.inventoryContentModified -= OnInventoryModified;
            inventoryRight.inventoryContentModified += OnInventoryModified;
            // HandleDisplay runs after the base call because it reads _inventoryRight, which the
            // base call assigns.
            base.SetInventories(inventoryLeft, inventoryRight, isObjectFromScene);

            HandleDisplay();
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            HandleDisplay();
        }


        public void HandleDisplay()
        {
            // A copy is used so the required list is never changed; each item's type crosses off
            // at most one entry.
            List<DataConfig.GeneticTraitType> temporaryRequiredList = new List<DataConfig.GeneticTraitType>(_requiredGeneticsTraitsType);

            var worldObjects = _inventoryRight.GetInsideWorldObjects();
            foreach (var worldObject in worldObjects)
            {
                var geneticTraitType = worldObject.GetGeneticTraitType();
                // List.Remove takes only the first match and ignores types not in the list.
                // Example: Species, ColorA, ColorA leaves ColorB, so the button stays hidden.
                temporaryRequiredList.Remove(geneticTraitType);
            }

            bool showSynthethizeButton = temporaryRequiredList.Count == 0;
            ShowButtonSynthetize(showSynthethizeButton);
        }

        private void ShowButtonSynthetize(bool show)
        {
            buttonSynthetize.SetActive(show);
            // The button and the missing-traits notice are always shown opposite to each other.
            notAllTraitsContainer.SetActive(!show);
        }
        #endregion

        #region Synthetize Methods
        public void OnClickSynthethize()
        {
            // consume the items
            var group = GeneticTraitHandler.Instance.GetGroupOfDnaSequence();

            // A copy of the inventory's items is taken so the removed items can be added to the
            // new inventory once the inventory has been emptied.
            var itemsInInventory = new List<WorldObject>();
            var worldObjects = _inventoryRight.GetInsideWorldObjects();
            foreach (var worldObject in worldObjects)
            {
                itemsInInventory.Add(worldObject);
            }

            // Each step runs inside the callback of the previous one: the new object is added only
            // after every item was removed, and its inventory is created only after it was added.
            InventoriesHandler.Instance.RemoveItemsFromInventory(itemsInInventory.AsReadOnly(), _inventoryRight, false,false, success =>
            {
                if (success)
                {
                    InventoriesHandler.Instance.AddItemToInventory(group, _inventoryRight, (added, woId) =>
                    {
                        if (added)
                        {
                            // The new inventory is sized from the DNA sequence group and attached
                            // to the world object id returned by the add.
                            InventoriesHandler.Instance.CreateNewInventory(group.GetInventorySize(), 0, woId, null, null, (newInventory) =>
                            {
                                // The removed items are added back in reverse order of the copy.
                                for(int i = itemsInInventory.Count-1;i >-1; i--)
                                {
                                    InventoriesHandler.Instance.AddItemToInventory(itemsInInventory[i], newInventory, null);
                                }
                            });
                        }
                    });
                }
            });
        }

        #endregion
    }
}
