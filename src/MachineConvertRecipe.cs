/*
 * On the server only, replaces the inventory contents with the first linked group once growth
 * reaches 100. Every two seconds it checks the growth and linked groups read from parent proxies.
 * When both conditions hold, it empties the inventory, adds one item of that group, clears the
 * links and resets growth to zero.
 */
using System.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Grow a Meat, This is a very simple growth component
    /// works with growthProxy
    /// </summary>
    public class MachineConvertRecipe : MonoBehaviour
    {
        private Inventory _inventory;
        private GrowthProxy _growthProxy;
        private LinkedGroupsProxy _lgProxy;
        /// <summary>
        /// Seconds between checks in the server loop.
        /// </summary>
        private float _checkEvery = 2;

        void Start()
        {
            if (NetworkManager.Singleton.IsServer)
            {
                _growthProxy = GetComponentInParent<GrowthProxy>();
                _lgProxy = GetComponentInParent<LinkedGroupsProxy>();
                StartCoroutine(CheckIfFullyGrownCoroutine(_checkEvery));
            }
        }

        /// <summary>
        /// Until this is called, the check never converts anything.
        /// </summary>
        public void SetConverterInventory(Inventory inventory)
        {
            _inventory = inventory;
        }
        
        IEnumerator CheckIfFullyGrownCoroutine(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                CheckIfFullyGrown();
                yield return wait;
            }
        }
        
        public void CheckIfFullyGrown()
        {
            // Growth is clamped to 100 first, so any value at or above 100 passes.
            if (_inventory != null && _lgProxy.GetLinkedGroups().Count > 0
                          && math.abs(math.min(_growthProxy.GetGrowth(), 100) - 100) < math.EPSILON)
            {
                Group linkedGroup = _lgProxy.GetLinkedGroups()[0];
                // We add the result Item to the inventory
                GroupItem result = (GroupItem)linkedGroup;
                if (linkedGroup != null)
                {
                    // Clearing before adding leaves the result as the only item.
                    InventoriesHandler.Instance.RemoveAndDestroyAllItemsFromInventory(_inventory);
                    InventoriesHandler.Instance.AddItemToInventory(result, _inventory);
                    _lgProxy.SetLinkedGroups(null);
                    _growthProxy.SetGrowth(0, false);
                }
            }
        }
    }
}
