/*
 * Holds the player's inventory reference for other components to read; it stays null until
 * SetInventory is called.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerBackpack : MonoBehaviour
    {
        private Inventory playerInventory;

        public Inventory GetInventory()
        {
            return playerInventory;
        }

        public void SetInventory(Inventory _playerInventory)
        {
            this.playerInventory = _playerInventory;
        }
    }
}
