/*
 * Converts between an Inventory and its save form. Loading resolves each saved id through
 * WorldObjectsHandler, so world objects must already be loaded.
 */
using System;
using System.Collections.Generic;

namespace SpaceCraft
{
    /// <summary>
    /// An inventory as the save holds it: its size and the ids of the world objects inside, joined by ','.
    /// </summary>
    [Serializable]
    public class JsonableInventory
    {
        public int id;
        public int size;
        public string woIds;

        public JsonableInventory()
        {
        }

        public JsonableInventory(Inventory inventory)
        {
            id = inventory.GetId();
            size = inventory.GetSize();
            List<int> ids = new List<int>();
            foreach (WorldObject worldObject in inventory.GetInsideWorldObjects())
            {
                ids.Add(worldObject.GetId());
            }
            // Items with ids 12, 15 and 20 give "12,15,20"; an empty inventory gives "".
            woIds = string.Join(",", ids);
        }

        public Inventory ToInventory()
        {
            List<WorldObject> worldObjects = new List<WorldObject>();
            // Null or empty text yields no ids, and int.Parse throws on text that is not a number.
            foreach (string worldObjectId in (woIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(int.Parse(worldObjectId));
                // Ids with no matching world object are dropped, so a loaded inventory can hold
                // fewer items than were saved.
                if (worldObject != null)
                {
                    worldObjects.Add(worldObject);
                }
            }
            return new Inventory(id, size, worldObjects);
        }
    }
}
