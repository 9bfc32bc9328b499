/*
 * Queries scan the equipment inventory given by SetInventory for an item whose group id matches a
 * chip's GroupData id, so SetInventory must come before any query.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The player's equipment inventory and what its items give: the deconstructor tier (1 without
    /// a chip; deconstructionChips[i] gives tier i + 2) and the clean construction chip.
    /// </summary>
    public class PlayerEquipment : MonoBehaviour
    {
        public List<GroupData> deconstructionChips;
        public GroupData cleanConstructionChip;

        private Inventory _playerEquipment;

        public Inventory GetInventory()
        {
            return _playerEquipment;
        }

        public void SetInventory(Inventory playerEquipment)
        {
            _playerEquipment = playerEquipment;
        }

        public int GetDeconstructorLevel()
        {
            // The highest-indexed equipped chip wins, not the number of chips: with three chips
            // and only the first and third worn, the level is 4.
            int level = 1;
            for (int i = 0; i < deconstructionChips.Count; i++)
            {
                if (HasEquipped(deconstructionChips[i]))
                {
                    level = i + 2;
                }
            }
            return level;
        }

        public bool GetHasCleanConstructionChip()
        {
            return HasEquipped(cleanConstructionChip);
        }

        private bool HasEquipped(GroupData groupData)
        {
            // Matching is by group id only, so one equipped object of that group is enough.
            foreach (WorldObject worldObject in _playerEquipment.GetInsideWorldObjects())
            {
                if (worldObject.GetGroup().GetId() == groupData.id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
