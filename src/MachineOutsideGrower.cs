using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Grows world objects around the machine, one every spawnEveryXSec while powered, up to maxGrown;
    /// the count is kept as the world object's growth, so it survives a reload.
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
            StartCoroutine(GrowOutside());
        }

        private IEnumerator GrowOutside()
        {
            WaitForSeconds wait = new WaitForSeconds(spawnEveryXSec);
            while (true)
            {
                yield return wait;
                if (_worldObject.GetEnergy() > 0 && _worldObject.GetGrowth() < maxGrown)
                {
                    Group group = GroupsHandler.GetGroupViaId(groupsToGrow[Random.Range(0, groupsToGrow.Count)].id);
                    Vector3 position = transform.position + new Vector3(Random.Range(-radius, radius), 0, Random.Range(-radius, radius));
                    WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(group, position, Quaternion.Euler(0, Random.Range(0f, 360f), 0));
                    _worldObject.SetGrowth(_worldObject.GetGrowth() + 1);
                }
            }
        }
    }
}
