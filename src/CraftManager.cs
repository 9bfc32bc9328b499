/*
 * Crafts an item either into the player's backpack or as a world object at the crafter. Both paths
 * take the recipe's ingredients from the backpack first, unless free craft is set. They then play
 * the crafter's animation and add one to a static craft count. The backpack path fails if the item
 * is not added; the world path creates the item after the crafter's craft time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Crafts an item from its recipe, taking the ingredients from the player's backpack (none
    /// with the free craft setting), and counts every craft.
    /// </summary>
    public static class CraftManager
    {
        private static int _totalCraftedObjects;

        public static bool TryToCraftInInventory(ActionCrafter sourceCrafter, PlayerMainController playerController, GroupItem groupItem)
        {
            Inventory inventory = playerController.GetPlayerBackpack().GetInventory();
            if (!TakeIngredients(groupItem, inventory))
            {
                return false;
            }
            bool added = false;
            // The result comes through a callback: added stays false unless the callback reports
            // success before the next line reads it.
            InventoriesHandler.Instance.AddItemToInventory(groupItem, inventory, (success, id) => added = success);
            if (!added)
            {
                return false;
            }
            sourceCrafter.CraftAnimation(groupItem);
            AddOneToTotalCraft();
            return true;
        }

        public static bool TryToCraftInWorld(ActionCrafter sourceCrafter, PlayerMainController playerController, GroupItem groupItem)
        {
            if (!TakeIngredients(groupItem, playerController.GetPlayerBackpack().GetInventory()))
            {
                return false;
            }
            sourceCrafter.CraftAnimation(groupItem);
            // The item appears at the crafter's spawn once the craft visual has played.
            sourceCrafter.StartCoroutine(InstantiateAfterCraftTime(sourceCrafter, groupItem));
            AddOneToTotalCraft();
            return true;
        }

        private static bool TakeIngredients(GroupItem groupItem, Inventory inventory)
        {
            // Free craft succeeds without removing anything, whatever the backpack holds.
            if (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
            {
                return true;
            }
            List<Group> ingredients = groupItem.GetRecipe().GetIngredientsGroupInRecipe();
            // The whole list is checked before anything is removed, so a craft with a missing
            // ingredient takes nothing.
            if (!inventory.ContainsItems(ingredients))
            {
                return false;
            }
            InventoriesHandler.Instance.RemoveItemsFromInventory(ingredients, inventory);
            return true;
        }

        private static IEnumerator InstantiateAfterCraftTime(ActionCrafter sourceCrafter, GroupItem groupItem)
        {
            // The coroutine runs on the crafter, so if the crafter's object is destroyed or
            // deactivated before the wait ends, no item is created.
            yield return new WaitForSeconds(sourceCrafter.GetCraftTime());
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(groupItem, sourceCrafter.GetSpawnPosition(), Quaternion.identity, true);
        }

        public static void AddOneToTotalCraft()
        {
            _totalCraftedObjects++;
        }

        public static int GetTotalCraftedObjects()
        {
            return _totalCraftedObjects;
        }
    }
}
