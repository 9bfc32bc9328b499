using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The player's movement modes: swimming, no-fly zone, fly mode, and move speed.
    /// </summary>
    public class PlayerMovable : MonoBehaviour
    {
        public float moveSpeed = 5f;

        private bool _isSwimming;
        private bool _isInNoFlyZone;
        private bool _flyMode;

        public void IsSwimming(bool isSwimming)
        {
            _isSwimming = isSwimming;
        }

        public void SetIsInNoFlyZone(bool isInNoFlyZone)
        {
            _isInNoFlyZone = isInNoFlyZone;
        }

        public void SetFlyMode(bool flyMode)
        {
            _flyMode = flyMode;
        }

        public void SetMoveSpeed(float speed)
        {
            moveSpeed = speed;
        }
    }
}
