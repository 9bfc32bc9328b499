/*
 * Once given its world object, the grower runs one coroutine that wakes every spawnEveryXSec. Each
 * time it counts the placed world objects of the groups in groupsToGrow that lie within radius of
 * the machine on the ground plane. If the machine has energy and that count is below maxGrown, it
 * drops one randomly chosen group from above onto the ground under a random point of the circle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Grows world objects on the ground around the machine, one every spawnEveryXSec while powered, while fewer
    /// than maxGrown of its groups stand within radius of it: a harvested one grows back.
    /// </summary>
    public class MachineOutsideGrower : MonoBehaviour
    {
        public List<GroupData> groupsToGrow;
        public float radius = 10;
        public float spawnEveryXSec = 60;
        public int maxGrown = 10;

        private WorldObject _worldObject;

        public void SetWorldObjectForGrower(WorldObject worldObject)
        {
            _worldObject = worldObject;
            // Nothing grows until this is called, because the loop reads the energy of this world
            // object; each call starts one more loop.
            StartCoroutine(GrowOutside());
        }

        private IEnumerator GrowOutside()
        {
            // The wait is built once, so changing spawnEveryXSec after the start leaves the
            // interval as it was.
            WaitForSeconds wait = new WaitForSeconds(spawnEveryXSec);
            while (true)
            {
                yield return wait;
                // The scale zeroes the Y part, so height does not count: with radius 10, an object
                // 3 m to the side and 50 m up still counts toward maxGrown.
                int grown = WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Count(worldObject => worldObject.GetIsPlaced()
                    && groupsToGrow.Exists(groupData => groupData.id == worldObject.GetGroup().GetId())
                    && Vector3.Scale(worldObject.GetPosition() - transform.position, new Vector3(1, 0, 1)).magnitude <= radius);
                if (_worldObject.GetEnergy() > 0 && grown < maxGrown)
                {
                    // Random.Range with ints excludes its upper bound, so the index runs from 0 to
                    // Count - 1 and each entry of groupsToGrow is equally likely.
                    Group group = GroupsHandler.GetGroupViaId(groupsToGrow[Random.Range(0, groupsToGrow.Count)].id);
                    Vector2 offset = Random.insideUnitCircle * radius;
                    // The ray starts radius above the machine and reaches radius * 2 down, so with
                    // radius 10 it finds ground from 10 above to 10 below the machine's height.
                    Vector3 position = transform.position + new Vector3(offset.x, radius, offset.y);
                    // Layers in GameConfig.commonIgnoredLayers are masked out; with no hit nothing
                    // grows this round, and the next try waits a full interval.
                    if (Physics.Raycast(position, Vector3.down, out RaycastHit hit, radius * 2, ~LayerMask.GetMask(GameConfig.commonIgnoredLayers)))
                    {
                        WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(group, hit.point, Quaternion.Euler(0, Random.Range(0f, 360f), 0));
                    }
                }
            }
        }
    }
}
