/*
 * Holds an ordered list of world objects up to a size, along with supply and demand group lists.
 * Within the class, AddItem and RemoveItem are the only paths that change the list, and each
 * raises inventoryContentModified. Only one displayer is bound at a time: DisplayIn stops any
 * previous one before binding a new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace SpaceCraft
{
    public class Inventory
    {
        /// <summary>
        /// Handlers receive the object, with true when it was added and false when it was removed;
        /// resizing raises nothing.
        /// </summary>
        public event Action<WorldObject, bool> inventoryContentModified;

        private int _id;
        private int _size;
        private List<WorldObject> _worldObjectsInInventory;
        private List<Group> _supplyGroups;
        private List<Group> _demandGroups;
        private InventoryDisplayer _inventoryDisplayer;

        public Inventory(int id, int size, List<WorldObject> worldObjects = null, List<Group> supplyGroups = null, List<Group> demandGroups = null)
        {
            _id = id;
            _size = size;
            // A given list is kept as is rather than copied, so it and the contents stay one list.
            // Null lists become empty ones, so the getters never return null.
            _worldObjectsInInventory = worldObjects ?? new List<WorldObject>();
            _supplyGroups = supplyGroups ?? new List<Group>();
            _demandGroups = demandGroups ?? new List<Group>();
        }

        public int GetId() => _id;
        public int GetSize() => _size;
        public void SetSize(int size) => _size = size;
        /// <summary>
        /// A read-only view of the live list that reflects later adds and removes, so copy it
        /// before removing items while iterating.
        /// </summary>
        public ReadOnlyCollection<WorldObject> GetInsideWorldObjects() => _worldObjectsInInventory.AsReadOnly();
        public List<Group> GetSupplyGroups() => _supplyGroups;
        public List<Group> GetDemandGroups() => _demandGroups;
        /// <summary>
        /// Uses &gt;= so an inventory shrunk below its count still reads full; size 0 is always
        /// full.
        /// </summary>
        public bool IsFull() => _worldObjectsInInventory.Count >= _size;

        public List<WorldObject> GetWorldObjectsOfGroup(Group group)
        {
            // Returns a new list in inventory order, empty when nothing matches.
            return _worldObjectsInInventory.FindAll(worldObject => worldObject.GetGroup() == group);
        }

        /// <summary>
        /// True when every group of the list is inside, a group listed twice needing two items.
        /// </summary>
        public bool ContainsItems(List<Group> groups)
        {
            // Each found item is struck from a copy, so groups A, A need two A items. With only
            // one, the second Find returns null and the check fails. An empty list gives true.
            List<WorldObject> available = new List<WorldObject>(_worldObjectsInInventory);
            foreach (Group group in groups)
            {
                WorldObject found = available.Find(worldObject => worldObject.GetGroup() == group);
                if (found == null)
                {
                    return false;
                }
                available.Remove(found);
            }
            return true;
        }

        public bool AddItem(WorldObject worldObject)
        {
            // Refuses when full or when the object is already inside, so an object appears at most
            // once.
            if (IsFull() || _worldObjectsInInventory.Contains(worldObject))
            {
                return false;
            }
            _worldObjectsInInventory.Add(worldObject);
            inventoryContentModified?.Invoke(worldObject, true);
            return true;
        }

        public bool RemoveItem(WorldObject worldObject)
        {
            // No event is raised when the object was not in the list.
            if (!_worldObjectsInInventory.Remove(worldObject))
            {
                return false;
            }
            inventoryContentModified?.Invoke(worldObject, false);
            return true;
        }

        public void DisplayIn(GameObject container, bool shouldShowPreview = false, bool hasButtonsAndText = false, bool showOnlyExisingItems = false, InventoryDisplayer specialInventoryDisplayer = null)
        {
            // Any previous displayer is stopped first, so two displayers never track this
            // inventory at once.
            StopDisplay();
            // A given special displayer wins; otherwise the container's own is used, and one is
            // added when the container has none.
            _inventoryDisplayer = specialInventoryDisplayer != null ? specialInventoryDisplayer : container.GetComponent<InventoryDisplayer>();
            if (_inventoryDisplayer == null)
            {
                _inventoryDisplayer = container.AddComponent<InventoryDisplayer>();
            }
            _inventoryDisplayer.SetInventory(this, shouldShowPreview, hasButtonsAndText, showOnlyExisingItems);
        }

        public void StopDisplay()
        {
            if (_inventoryDisplayer != null)
            {
                _inventoryDisplayer.StopDisplay();
            }
            _inventoryDisplayer = null;
        }
    }
}
