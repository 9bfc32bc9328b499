using System;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Gives any peer the inventory below it together with its world object.
    /// </summary>
    public class InventoryAssociatedProxy : NetworkBehaviour
    {
        public void GetInventory(Action<Inventory, WorldObject> callback)
        {
            WorldObject worldObject = GetComponentInChildren<WorldObjectAssociated>().GetWorldObject();
            GetComponentInChildren<InventoryAssociated>().GetInventory(inventory => callback(inventory, worldObject));
        }
    }
}
