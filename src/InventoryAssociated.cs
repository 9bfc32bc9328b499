/*
 * Keeps the inventory of a game object and passes it on to the machine components on that same
 * object. When no inventory has been set, it links one lazily through the parent's world object.
 * For a scene container whose world object has no link yet, it links a fresh inventory and fills
 * it with random loot. Callers read the inventory through a callback or by id, and get id 0 when
 * nothing can be linked. PopulateRandomInventory writes into the held inventory, so it needs that
 * inventory in place first.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    public class InventoryAssociated : MonoBehaviour
    {
        /// <summary>
        /// Null until SetInventory runs or GetOrLinkInventory links one; once it is set, the link
        /// is not looked up again.
        /// </summary>
        private Inventory _inventory;

        /// <summary>
        /// Only components on this same game object get the inventory, since TryGetComponent does
        /// not search children or parents.
        /// </summary>
        public void SetInventory(Inventory inventory)
        {
            _inventory = inventory;
            // The machines of this object work on its inventory.
            if (TryGetComponent(out MachineGenerator machineGenerator)) machineGenerator.SetGeneratorInventory(inventory);
            if (TryGetComponent(out MachineAutoCrafter machineAutoCrafter)) machineAutoCrafter.SetAutoCrafterInventory(inventory);
            if (TryGetComponent(out MachineGrower machineGrower)) machineGrower.SetGrowerInventory(inventory);
            if (TryGetComponent(out MachineConvertRecipe machineConvertRecipe)) machineConvertRecipe.SetConverterInventory(inventory);
        }

        public void GetInventory(Action<Inventory> callback)
        {
            // The callback runs at once, and may receive null when no inventory can be linked; a
            // null callback is skipped.
            callback?.Invoke(GetOrLinkInventory());
        }

        public int GetInventoryId()
        {
            Inventory inventory = GetOrLinkInventory();
            // 0 is returned when no inventory could be linked.
            return inventory != null ? inventory.GetId() : 0;
        }

        /// <summary>
        /// Fills the inventory with random loot of the planet's loot stage that the world has reached.
        /// </summary>
        public void PopulateRandomInventory()
        {
            WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            InventoryLootStage lootStage = null;
            // Every stage that qualifies overwrites the choice, so the last qualifying stage in
            // the list wins. A stage with no terraform stage always qualifies. With stages [none,
            // oxygen stage], the first is kept until oxygen reaches the second's start value.
            foreach (InventoryLootStage stage in Managers.GetManager<PlanetLoader>().GetPlanetData().GetPlanetLootStages())
            {
                if (stage.terraformStage == null || worldUnitsHandler.GetUnit(stage.terraformStage.GetWorldUnitType()).GetValue() >= stage.terraformStage.GetStageStartValue())
                {
                    lootStage = stage;
                }
            }
            // With no reached stage or an empty group list, nothing is added.
            if (lootStage == null || lootStage.lootableGroups.Count == 0)
            {
                return;
            }
            // Random.Range with ints excludes its upper bound, so the +1 makes maxItems reachable:
            // min 2 and max 4 gives 2, 3 or 4 items.
            int count = UnityEngine.Random.Range(lootStage.minItems, lootStage.maxItems + 1);
            for (int i = 0; i < count; i++)
            {
                // Each item is drawn on its own, so the same group can come out several times.
                GroupDataItem groupData = lootStage.lootableGroups[UnityEngine.Random.Range(0, lootStage.lootableGroups.Count)];
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(groupData.id), _inventory);
            }
        }

        private Inventory GetOrLinkInventory()
        {
            // A container of the scene gets its inventory linked from its world object, made on first use.
            WorldObjectAssociated worldObjectAssociated = GetComponentInParent<WorldObjectAssociated>();
            // The link is made only when nothing is held yet and a parent world object exists;
            // otherwise the current value, possibly null, is returned.
            if (_inventory == null && worldObjectAssociated != null && worldObjectAssociated.GetWorldObject() != null)
            {
                WorldObject worldObject = worldObjectAssociated.GetWorldObject();
                InventoryFromScene inventoryFromScene = GetComponentInParent<InventoryFromScene>();
                // A world object that already has a link, such as one loaded from a save, only
                // resolves its id here and gets no new loot.
                bool generated = !worldObject.HasLinkedInventory() && inventoryFromScene != null;
                if (generated)
                {
                    worldObject.SetLinkedInventoryId(inventoryFromScene.GetInventoryGeneratedId());
                    // The link is kept in the save, else each load makes a new inventory and loot.
                    worldObject.SetDontSaveMe(false);
                }
                // The linked id is resolved through the inventories handler, whether it was just
                // generated or already present.
                _inventory = InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId());
                // Loot is added only after _inventory is assigned, because PopulateRandomInventory
                // adds its items to _inventory.
                if (generated)
                {
                    PopulateRandomInventory();
                }
            }
            return _inventory;
        }
    }
}
