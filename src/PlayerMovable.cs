using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Moves the player's character controller from the move, run and jump input, with gravity; swimming and fly mode
    /// (not in a no-fly zone) hold the player up, and a jump there rises until it fades.
    /// </summary>
    public class PlayerMovable : MonoBehaviour
    {
        public float moveSpeed = 5f;
        public float runMultiplier = 1.8f;
        public float jumpSpeed = 5f;
        public float gravity = 15f;

        private bool _isSwimming;
        private bool _isInNoFlyZone;
        private bool _flyMode;

        private CharacterController _characterController;
        private PlayerCanAct _playerCanAct;
        private Vector2 _moveInput;
        private bool _isRunning;
        private float _verticalSpeed;

        void Start()
        {
            _characterController = GetComponent<CharacterController>();
            _playerCanAct = GetComponent<PlayerCanAct>();
            // Only the owner moves its player; the others follow the network.
            enabled = GetComponent<Unity.Netcode.NetworkObject>().IsOwner;
        }

        void Update()
        {
            // Held in place until the planet is loaded under the player.
            if (!_playerCanAct.GetCanMoveAfterStart())
            {
                return;
            }
            Vector2 move = _playerCanAct.GetCanMove() ? _moveInput : new Vector2(0, 0);
            Vector3 motion = (transform.right * move.x + transform.forward * move.y) * (_isRunning ? moveSpeed * runMultiplier : moveSpeed);
            if (_isSwimming || (_flyMode && !_isInNoFlyZone))
            {
                _verticalSpeed = Mathf.Max(0f, _verticalSpeed - gravity * Time.deltaTime);
            }
            else
            {
                _verticalSpeed -= gravity * Time.deltaTime;
            }
            motion.y = _verticalSpeed;
            if (_characterController.Move(motion * Time.deltaTime) == CollisionFlags.Below)
            {
                _verticalSpeed = 0;
            }
        }

        public void InputOnMove(Vector2 value)
        {
            _moveInput = value;
        }

        public void InputOnRun(float value)
        {
            _isRunning = value > 0;
        }

        public void InputOnJump(float value)
        {
            if (value > 0 && _playerCanAct.GetCanMove() && (_characterController.isGrounded || _isSwimming || (_flyMode && !_isInNoFlyZone)))
            {
                _verticalSpeed = jumpSpeed;
            }
        }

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
