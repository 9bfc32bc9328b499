/*
 * Holds every inventory in a dictionary keyed by id and carries out item adds, removals and moves
 * against it. Each operation ends by calling its optional callback with the outcome before it
 * returns. Items are WorldObjects created, dropped and destroyed through
 * WorldObjectsHandler.Instance, which must exist. Instance is set when this handler spawns on the
 * network and cleared when that same instance is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Every inventory of the world by id; adding, removing and moving items go through here (the server's
    /// answer comes back through the callbacks).
    /// </summary>
    public class InventoriesHandler : NetworkBehaviour
    {
        /// <summary>
        /// Assigned on network spawn rather than Awake, so it stays null until the handler has
        /// spawned.
        /// </summary>
        public static InventoriesHandler Instance;

        private Dictionary<int, Inventory> _allInventories = new Dictionary<int, Inventory>();

        public override void OnNetworkSpawn()
        {
            Instance = this;
        }

        public override void OnDestroy()
        {
            // Only the instance that set it clears it, so destroying an older handler does not
            // unset a newer one.
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void SetAllInventories(List<Inventory> inventories)
        {
            // Replaces the whole set; for a repeated id the later inventory overwrites the
            // earlier.
            _allInventories.Clear();
            foreach (Inventory inventory in inventories)
            {
                _allInventories[inventory.GetId()] = inventory;
            }
        }

        /// <summary>
        /// Returns a fresh list, so callers can add or remove inventories while iterating it.
        /// </summary>
        public List<Inventory> GetAllInventories() => new List<Inventory>(_allInventories.Values);

        public Inventory GetInventoryById(int inventoryId)
        {
            return _allInventories.TryGetValue(inventoryId, out Inventory inventory) ? inventory : null;
        }

        /// <summary>
        /// Calls exactly one callback: the found inventory, or notFound for an unknown id. Either
        /// callback may be null.
        /// </summary>
        public void GetInventoryById(int inventoryId, Action<Inventory> callback, Action notFound)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            if (inventory != null)
            {
                callback?.Invoke(inventory);
            }
            else
            {
                notFound?.Invoke();
            }
        }

        public void CreateNewInventory(int size, int inventoryId, int worldObjectId, List<Group> supplyGroups, List<Group> demandGroups, Action<Inventory> callback)
        {
            // An id of 0 means pick a new one: random nine-digit numbers are drawn until one is
            // not yet in use.
            if (inventoryId == 0)
            {
                do
                {
                    inventoryId = UnityEngine.Random.Range(100000000, 999999999);
                } while (_allInventories.ContainsKey(inventoryId));
            }
            Inventory inventory = new Inventory(inventoryId, size, null, supplyGroups, demandGroups);
            // A given non-zero id that already exists is overwritten by this new, empty inventory.
            _allInventories[inventoryId] = inventory;
            // Linking is skipped when worldObjectId is 0 or no such world object is found; the
            // inventory is created either way.
            if (worldObjectId != 0)
            {
                WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
                if (worldObject != null)
                {
                    worldObject.SetLinkedInventoryId(inventoryId);
                }
            }
            callback?.Invoke(inventory);
        }

        /// <summary>
        /// The inventory goes, and the items inside go with it.
        /// </summary>
        public void DestroyInventory(int inventoryId)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            if (inventory == null)
            {
                return;
            }
            // Leaves the registry first; its items are then destroyed from a copy of the list, so
            // the loop does not walk a list that destroying may change.
            _allInventories.Remove(inventoryId);
            foreach (WorldObject worldObject in new List<WorldObject>(inventory.GetInsideWorldObjects()))
            {
                WorldObjectsHandler.Instance.DestroyWorldObject(worldObject);
            }
        }

        public void SetInventorySize(Inventory inventory, int size, Vector3 dropPosition, Action<bool> result)
        {
            // The size is set before trimming, and the loop below removes whatever no longer fits.
            inventory.SetSize(size);
            // Items past the new size fall to the floor at the given position.
            ReadOnlyCollection<WorldObject> inside = inventory.GetInsideWorldObjects();
            // Walks from the last item down to index size, and the read-only view follows each
            // removal. Shrinking ten items to size 7 drops those at 9, 8 and 7 and keeps 0 to 6.
            // Growing drops nothing, and the result is always true.
            for (int i = inside.Count - 1; i >= size; i--)
            {
                WorldObject worldObject = inside[i];
                inventory.RemoveItem(worldObject);
                WorldObjectsHandler.Instance.DropOnFloor(worldObject, dropPosition);
            }
            result?.Invoke(true);
        }

        public void AddItemToInventory(Group group, Inventory inventory, Action<bool, int> result = null)
        {
            // Checked before creating anything, so no world object is made when it cannot be
            // stored. A failure reports id 0.
            if (inventory == null || inventory.IsFull())
            {
                result?.Invoke(false, 0);
                return;
            }
            WorldObject worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(group);
            inventory.AddItem(worldObject);
            result?.Invoke(true, worldObject.GetId());
        }

        public void AddItemToInventory(WorldObject worldObject, Inventory inventory, Action<bool> result = null)
        {
            // False for a null inventory or when AddItem refuses because the inventory is full or
            // already holds the object.
            bool added = inventory != null && inventory.AddItem(worldObject);
            result?.Invoke(added);
        }

        /// <summary>
        /// An object taken from the world: its GameObject goes and it is kept in the inventory, no longer placed.
        /// </summary>
        public void AddWorldObjectToInventory(WorldObject worldObject, Inventory inventory, bool grabbed = false, Action<bool> result = null)
        {
            // Capacity is checked before the GameObject is touched, so a refused pickup leaves the
            // object in the world as it was.
            if (inventory == null || inventory.IsFull())
            {
                result?.Invoke(false);
                return;
            }
            // Spawned network objects not from the scene are despawned; anything else is destroyed
            // locally. Either way the world object then drops its GameObject reference.
            GameObject worldGameObject = worldObject.GetGameObject();
            if (worldGameObject != null)
            {
                NetworkObject networkObject = worldGameObject.GetComponentInParent<NetworkObject>();
                if (networkObject != null && networkObject.IsSpawned && !WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
                {
                    networkObject.Despawn();
                }
                else
                {
                    Destroy(worldGameObject);
                }
                worldObject.SetGameObject(null);
            }
            worldObject.ResetPositionAndRotation();
            // A scene object not saved until now is saved from here on, as taken.
            if (worldObject.GetDontSaveMe())
            {
                worldObject.SetDontSaveMe(false);
                WorldObjectsHandler.Instance.UpdateWorldObjectSaveState(worldObject);
            }
            inventory.AddItem(worldObject);
            // Only a grabbed item shows the "+ name" line.
            if (grabbed)
            {
                DisplayInformation(worldObject.GetGroup(), "", DataConfig.UiInformationsType.InInventory);
            }
            result?.Invoke(true);
        }

        private void DisplayInformation(Group group, string prefix, DataConfig.UiInformationsType type)
        {
            // Each line lasts 2.5 seconds and shows the group's image; the prefix goes before the
            // readable name, such as "- " for removals.
            Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer().AddInformation(2.5f, prefix + Readable.GetGroupName(group), type, group.GetImage());
        }

        public void RemoveItemFromInventory(WorldObject worldObject, Inventory inventory, bool destroy = false, Action<bool> result = null)
        {
            // An object not in this inventory reports false and is never destroyed.
            bool removed = inventory.RemoveItem(worldObject);
            if (removed && destroy)
            {
                WorldObjectsHandler.Instance.DestroyWorldObject(worldObject);
            }
            result?.Invoke(removed);
        }

        /// <summary>
        /// Takes one item of each listed group (a group listed twice takes two); nothing is taken unless all are there.
        /// </summary>
        public void RemoveItemsFromInventory(List<Group> groups, Inventory inventory, bool destroy = true, bool displayInformation = false, Action<bool> result = null)
        {
            // Checked first so a partial take cannot happen.
            if (!inventory.ContainsItems(groups))
            {
                result?.Invoke(false);
                return;
            }
            foreach (Group group in groups)
            {
                // Takes the first match each time; once it is removed the next match comes first,
                // so a group listed twice takes two different items. Destroy defaults to true
                // here.
                RemoveItemFromInventory(inventory.GetWorldObjectsOfGroup(group)[0], inventory, destroy);
                if (displayInformation)
                {
                    DisplayInformation(group, "- ", DataConfig.UiInformationsType.Null);
                }
            }
            result?.Invoke(true);
        }

        public void RemoveItemsFromInventory(ReadOnlyCollection<WorldObject> worldObjects, Inventory inventory, bool destroy, bool displayInformation, Action<bool> result)
        {
            bool allRemoved = true;
            foreach (WorldObject worldObject in worldObjects)
            {
                // Each removal's outcome is ANDed in, so one object missing from the inventory
                // makes the result false while the others are still removed.
                RemoveItemFromInventory(worldObject, inventory, destroy, removed => allRemoved &= removed);
            }
            result?.Invoke(allRemoved);
        }

        public void RemoveAndDestroyAllItemsFromInventory(Inventory inventory)
        {
            // Iterates a copy because each removal shrinks the live list behind
            // GetInsideWorldObjects.
            foreach (WorldObject worldObject in new List<WorldObject>(inventory.GetInsideWorldObjects()))
            {
                RemoveItemFromInventory(worldObject, inventory, true);
            }
        }

        public void TransferItem(Inventory from, Inventory to, WorldObject worldObject)
        {
            // Nothing moves when the target is full, the object is locked, or the source does not
            // hold it. The source is only changed once the first two tests pass, and no result is
            // reported.
            if (to.IsFull() || worldObject.GetIsLockedInInventory() || !from.RemoveItem(worldObject))
            {
                return;
            }
            to.AddItem(worldObject);
        }

        /// <summary>
        /// A world object being deleted leaves whatever inventory holds it.
        /// </summary>
        public void RemoveFromInventoryWhenDeleted(WorldObject worldObject)
        {
            foreach (Inventory inventory in _allInventories.Values)
            {
                // Stops at the first inventory, in dictionary order, that held the object.
                if (inventory.RemoveItem(worldObject))
                {
                    return;
                }
            }
        }
    }
}
