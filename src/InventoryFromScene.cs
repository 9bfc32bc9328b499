using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A container placed in the scene: its inventory is made the first time it is asked for.
    /// </summary>
    public class InventoryFromScene : MonoBehaviour
    {
        public int inventorySize = 10;

        private int _inventoryGeneratedId;

        public int GetInventoryGeneratedId()
        {
            if (_inventoryGeneratedId == 0)
            {
                InventoriesHandler.Instance.CreateNewInventory(inventorySize, 0, 0, null, null, inventory => _inventoryGeneratedId = inventory.GetId());
            }
            return _inventoryGeneratedId;
        }
    }
}
