using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// What the player's camera sees, for the code that spares work on what is off screen.
    /// </summary>
    public class PlayerPerformances : MonoBehaviour
    {
        public bool IsSeenByCamera(Bounds bounds)
        {
            Camera playerCamera = GetComponentInChildren<Camera>();
            Vector3 viewportPoint = playerCamera.WorldToViewportPoint(bounds.center);
            return viewportPoint.z > 0 && viewportPoint.z < playerCamera.farClipPlane && viewportPoint.x >= 0 && viewportPoint.x <= 1 && viewportPoint.y >= 0 && viewportPoint.y <= 1;
        }
    }
}
