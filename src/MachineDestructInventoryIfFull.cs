/*
 * Once given a world object, starts a coroutine that checks every checkEveryXSec seconds. Each
 * check looks up the object's linked inventory and, when it is full, removes and destroys all its
 * items. A second call starts a second loop.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Empties the machine's inventory, destroying its items, each time it is found full.
    /// </summary>
    public class MachineDestructInventoryIfFull : MonoBehaviour
    {
        public float checkEveryXSec = 1;

        private WorldObject _worldObject;

        public void SetWorldObjectForDestructIfFull(WorldObject worldObject)
        {
            _worldObject = worldObject;
            StartCoroutine(DestructIfFull());
        }

        private IEnumerator DestructIfFull()
        {
            // The wait uses checkEveryXSec as it is when the loop starts, so later changes do not
            // apply.
            WaitForSeconds wait = new WaitForSeconds(checkEveryXSec);
            while (true)
            {
                yield return wait;
                // The inventory is looked up on every tick, so a link set later is picked up and a
                // missing one is skipped.
                Inventory inventory = InventoriesHandler.Instance.GetInventoryById(_worldObject.GetLinkedInventoryId());
                if (inventory != null && inventory.IsFull())
                {
                    InventoriesHandler.Instance.RemoveAndDestroyAllItemsFromInventory(inventory);
                }
            }
        }
    }
}
