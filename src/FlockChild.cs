/*
 * Base for flock members, which need a FlockController passed to SetFlockController before Start,
 * or they remove this component.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class FlockChild : MonoBehaviour
    {
        [Tooltip("Flock group hatched")]
        public GroupData flockGroup;
        protected FlockController flockController;

        public void SetFlockController(FlockController _flockController)
        {
            flockController = _flockController;
        }

        protected void Start()
        {
            if (flockController == null)
            {
                // Destroy takes effect after the frame, so subclass Start methods still run and
                // must check the controller again.
                Destroy(this);
                return;
            }
            
        }

        public Group GetFlockGroup()
        {
            return GroupsHandler.GetGroupViaId(flockGroup.id);
        }

        protected bool RandomPercentChance(float _chanceOnAHundred)
        {
            return _chanceOnAHundred > Random.Range(0f, 100f);
        }
    }
}
