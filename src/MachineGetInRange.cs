using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Finds the placed world objects around a machine.
    /// </summary>
    public class MachineGetInRange : MonoBehaviour
    {
        public void GetGroupsInRange(float range, Action<GameObject, Group> callback)
        {
            // A copy: what the callback asks of a scene object may add its world object.
            foreach (WorldObject worldObject in new List<WorldObject>(WorldObjectsHandler.Instance.GetAllWorldObjects().Values))
            {
                GameObject worldGameObject = worldObject.GetGameObject();
                if (worldGameObject != null && worldGameObject != gameObject && Vector3.Distance(worldGameObject.transform.position, transform.position) <= range)
                {
                    callback(worldGameObject, worldObject.GetGroup());
                }
            }
        }
    }
}
