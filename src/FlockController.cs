using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Leads the flock children under it inside the bounds of its area collider. They move only while the local player
    /// is within updateDistance, and skip one more frame for each skipFrameDistance between them.
    /// </summary>
    public class FlockController : MonoBehaviour
    {
        public Collider area;
        public float speedMultiplier = 1f;
        public float rotationSpeedMultiplier = 1f;
        public float updateDistance = 150f;
        public float skipFrameDistance = 50f;

        private bool _shouldUpdateFlockChildren;
        private int _framesToSkip;

        private void Awake()
        {
            foreach (FlockChild flockChild in GetComponentsInChildren<FlockChild>(true))
            {
                flockChild.SetFlockController(this);
            }
        }

        private void Update()
        {
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            float distance = player != null ? Vector3.Distance(player.transform.position, area.bounds.ClosestPoint(player.transform.position)) : float.MaxValue;
            _shouldUpdateFlockChildren = distance <= updateDistance;
            _framesToSkip = _shouldUpdateFlockChildren ? (int)(distance / skipFrameDistance) : 0;
        }

        public Bounds GetAreaBounds() => area.bounds;
        public float GetSpeedMultiplier() => speedMultiplier;
        public float GetRotationSpeedMultiplier() => rotationSpeedMultiplier;
        public bool GetShoudUpdateFlockChildren() => _shouldUpdateFlockChildren;
        public int GetFramesToSkip() => _framesToSkip;
    }
}
