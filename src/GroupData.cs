/*
 * Base data asset for every group: its id, icon, prefab, recipe ingredients, inventory size, and
 * the world unit value that unlocks it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GroupData : ScriptableObject
    {
        public string id;
        public Sprite icon;
        public GameObject associatedGameObject;
        public List<GroupDataItem> recipeIngredients = new List<GroupDataItem>();
        public int inventorySize;
        public DataConfig.WorldUnitType unlockingWorldUnit;
        public float unlockingValue;
    }
}
