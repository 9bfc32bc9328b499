/*
 * On the owning client, Start caches the player's components and subscribes one handler per input
 * action through Listen, which also enables each action. OnDestroy removes the same handlers,
 * guarded by the flag Start sets. Move and run get both performed and canceled, so a release
 * passes its zero value on to PlayerAudio and PlayerMovable. The action press goes to the builder
 * or the action controller, the accessibility key is a modifier polled on demand, and the
 * deconstruct key toggles the multitool.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    /// <summary>
    /// Hands the local player's input actions on to the player's components: the action goes to the
    /// builder while a ghost exists, else to what is aimed at.
    /// </summary>
    public class PlayerInputDispatcher : MonoBehaviour
    {
        public InputActionReference inputAction;
        public InputActionReference inputCancelAction;
        public InputActionReference inputRotateObject;
        public InputActionReference inputAccessibilityKey;
        public InputActionReference inputDeconstructMode;
        public InputActionReference inputMove;
        public InputActionReference inputRun;
        public InputActionReference inputJump;

        private PlayerActionController _playerActionController;
        private PlayerBuilder _playerBuilder;
        private PlayerAudio _playerAudio;
        private PlayerMovable _playerMovable;
        private PlayerMultitool _playerMultitool;
        private bool _listening;

        void Start()
        {
            // Other clients' copies subscribe nothing and leave _listening false, so their
            // OnDestroy removes nothing.
            if (!GetComponent<NetworkObject>().IsOwner)
            {
                return;
            }
            _playerActionController = GetComponent<PlayerActionController>();
            _playerBuilder = GetComponent<PlayerBuilder>();
            _playerAudio = GetComponent<PlayerAudio>();
            _playerMovable = GetComponent<PlayerMovable>();
            _playerMultitool = GetComponent<PlayerMultitool>();
            _listening = true;

            Listen(inputAction, OnAction, null);
            Listen(inputCancelAction, OnCancelAction, null);
            Listen(inputRotateObject, OnRotateObject, null);
            // The accessibility key gets no handler; it is only enabled so that
            // IsPressingAccessibilityKey can poll it.
            Listen(inputAccessibilityKey, null, null);
            Listen(inputDeconstructMode, OnDeconstructMode, null);
            // Canceled fires on release with a zero value, so the player stops moving or stops
            // running; jump listens only to performed.
            Listen(inputMove, OnMove, OnMove);
            Listen(inputRun, OnRun, OnRun);
            Listen(inputJump, OnJump, null);
        }

        void OnDestroy()
        {
            if (!_listening)
            {
                return;
            }
            // The input actions can outlive this player, so each handler added in Start is removed
            // here.
            inputAction.action.performed -= OnAction;
            inputCancelAction.action.performed -= OnCancelAction;
            inputRotateObject.action.performed -= OnRotateObject;
            inputDeconstructMode.action.performed -= OnDeconstructMode;
            inputMove.action.performed -= OnMove;
            inputMove.action.canceled -= OnMove;
            inputRun.action.performed -= OnRun;
            inputRun.action.canceled -= OnRun;
            inputJump.action.performed -= OnJump;
        }

        private void Listen(InputActionReference reference, System.Action<InputAction.CallbackContext> onPerformed, System.Action<InputAction.CallbackContext> onCanceled)
        {
            reference.action.Enable();
            if (onPerformed != null)
            {
                reference.action.performed += onPerformed;
            }
            if (onCanceled != null)
            {
                reference.action.canceled += onCanceled;
            }
        }

        public bool IsPressingAccessibilityKey()
        {
            return inputAccessibilityKey.action.IsPressed();
        }

        private void OnAction(InputAction.CallbackContext context)
        {
            // While a ghost is being placed, the press goes to the builder, with the accessibility
            // key as a modifier, and never reaches what is aimed at.
            if (_playerBuilder.GetIsGhostExisting())
            {
                _playerBuilder.InputOnAction(IsPressingAccessibilityKey());
                return;
            }
            _playerActionController.InputOnAction();
        }

        private void OnCancelAction(InputAction.CallbackContext context)
        {
            _playerBuilder.InputOnCancelAction();
        }

        private void OnRotateObject(InputAction.CallbackContext context)
        {
            // The rotate input is read as a Vector2, so the bound action must give one.
            _playerBuilder.InputOnRotateObject(context.ReadValue<Vector2>(), IsPressingAccessibilityKey());
        }

        /// <summary>
        /// Switches the multitool between Build and Deconstruct.
        /// </summary>
        private void OnDeconstructMode(InputAction.CallbackContext context)
        {
            // Any state other than Deconstruct switches to Deconstruct; Deconstruct goes back to
            // Build.
            _playerMultitool.SetState(_playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct ? DataConfig.MultiToolState.Build : DataConfig.MultiToolState.Deconstruct);
        }

        private void OnMove(InputAction.CallbackContext context)
        {
            // Audio and movement get the same raw input, before PlayerMovable checks whether the
            // player may move.
            _playerAudio.InputOnMove(context.ReadValue<Vector2>());
            _playerMovable.InputOnMove(context.ReadValue<Vector2>());
        }

        private void OnRun(InputAction.CallbackContext context)
        {
            // Any value above 0 counts as running for PlayerMovable, e.g. 1 while held and 0 on
            // release.
            _playerAudio.InputOnRun(context.ReadValue<float>());
            _playerMovable.InputOnRun(context.ReadValue<float>());
        }

        private void OnJump(InputAction.CallbackContext context)
        {
            // Only performed is heard, so a jump starts on the press; PlayerMovable accepts it
            // only on the ground, swimming or flying.
            _playerAudio.InputOnJump(context.ReadValue<float>());
            _playerMovable.InputOnJump(context.ReadValue<float>());
        }
    }
}
