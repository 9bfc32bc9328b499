using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Removes its world object (a canister of dropped items) once the referenced inventory has been
    /// emptied.
    /// </summary>
    public class InventoryDestroyWhenEmpty : MonoBehaviour
    {
        private Inventory _referenceInventory;

        public void SetReferenceInventory(Inventory referenceInventory)
        {
            _referenceInventory = referenceInventory;
            InvokeRepeating(nameof(DestroyIfEmpty), 1f, 1f);
        }

        private void DestroyIfEmpty()
        {
            if (_referenceInventory.GetInsideWorldObjects().Count == 0)
            {
                CancelInvoke(nameof(DestroyIfEmpty));
                WorldObjectsHandler.Instance.DestroyWorldObject(GetComponent<WorldObjectAssociated>().GetWorldObject(), true);
            }
        }
    }
}
