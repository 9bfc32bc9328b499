/*
 * A single loop, started by InitLogistics, wakes every logisticInterval seconds and, for each
 * group each inventory demands, moves one item from another inventory that supplies and holds it.
 * So three demanded iron at a supplier take three passes, 15 seconds by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The server moves items between inventories: at each interval, an inventory that demands a group takes one item of
    /// it from an inventory that supplies it.
    /// </summary>
    public class LogisticManager : MonoBehaviour
    {
        public float logisticInterval = 5f;

        public void InitLogistics()
        {
            // Stopping first keeps a second call from running two loops that would double the
            // rate.
            StopAllCoroutines();
            StartCoroutine(UpdateLogistics(logisticInterval));
        }

        private IEnumerator UpdateLogistics(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                yield return wait;
                List<Inventory> inventories = InventoriesHandler.Instance.GetAllInventories();
                foreach (Inventory demanding in inventories)
                {
                    foreach (Group group in demanding.GetDemandGroups())
                    {
                        // Find takes the first match in list order; excluding the demander keeps
                        // it from feeding itself.
                        Inventory supplying = inventories.Find(inventory => inventory != demanding && inventory.GetSupplyGroups().Contains(group) && inventory.GetWorldObjectsOfGroup(group).Count > 0);
                        if (supplying != null && !demanding.IsFull())
                        {
                            InventoriesHandler.Instance.TransferItem(supplying, demanding, supplying.GetWorldObjectsOfGroup(group)[0]);
                        }
                    }
                }
            }
        }
    }
}
