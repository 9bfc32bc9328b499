/*
 * Tracks whether the last input came from a gamepad or the mouse. It also keeps a stack of UI
 * start points, each a Selectable to focus plus a cancel handler. Switching to the gamepad selects
 * the topmost start that is not null, and the cancel input runs the top entry's handler. Execution
 * order -2 makes Awake set Instance before scripts of default order run their own Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    [DefaultExecutionOrder(-2)]
    public class GamepadConfig : MonoBehaviour
    {
        public static GamepadConfig Instance;

        public InputActionReference gamepadUsedInput;
        public InputActionReference mouseUsedInput;
        public InputActionReference cancelInput;
        public InputActionReference pinInput;
        public List<GameObject> gamepadHintButtons;

        private bool _isUsingController;
        private List<(Selectable start, Action<InputAction.CallbackContext> onCancel)> _startsOnInputChange = new List<(Selectable, Action<InputAction.CallbackContext>)>();

        private void Awake()
        {
            Instance = this;
            gamepadUsedInput.action.Enable();
            gamepadUsedInput.action.performed += OnGamepadUsed;
            mouseUsedInput.action.Enable();
            mouseUsedInput.action.performed += OnMouseUsed;
            cancelInput.action.Enable();
            cancelInput.action.performed += OnCancel;
            // pinInput is only enabled here; each EventGamepadAction that has a pin callback adds
            // its own listener.
            pinInput.action.Enable();
        }

        private void OnDestroy()
        {
            gamepadUsedInput.action.performed -= OnGamepadUsed;
            mouseUsedInput.action.performed -= OnMouseUsed;
            cancelInput.action.performed -= OnCancel;
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnGamepadUsed(InputAction.CallbackContext context)
        {
            // Acts only on the switch from mouse to gamepad, not on every gamepad input.
            if (!_isUsingController)
            {
                _isUsingController = true;
                // Sends the current lock state again after the device changes.
                CursorStateManager.SetLockCursorStatus(Cursor.lockState == CursorLockMode.Locked);
                SelectCurrentDefault();
            }
        }

        private void OnMouseUsed(InputAction.CallbackContext context)
        {
            if (_isUsingController)
            {
                _isUsingController = false;
                CursorStateManager.SetLockCursorStatus(Cursor.lockState == CursorLockMode.Locked);
            }
        }

        private void OnCancel(InputAction.CallbackContext context)
        {
            if (_startsOnInputChange.Count > 0)
            {
                // Only the top entry's handler runs, and when that handler is null nothing
                // happens.
                _startsOnInputChange[_startsOnInputChange.Count - 1].onCancel?.Invoke(context);
            }
        }

        public bool GetIsUsingController()
        {
            return _isUsingController;
        }

        public void SetGamepadHintButtonVisible(string hintName, bool visible)
        {
            foreach (GameObject hint in gamepadHintButtons)
            {
                if (hint.name == hintName)
                {
                    // A hint is shown only while a gamepad is in use, and every hint with a
                    // matching name is set.
                    hint.SetActive(visible && _isUsingController);
                }
            }
        }

        public void SelectCurrentDefault()
        {
            // Walks down from the top and selects the first Selectable that is not null, and a
            // destroyed Unity object also compares as null. For example, with entries [A, null] it
            // selects A.
            for (int i = _startsOnInputChange.Count - 1; i >= 0; i--)
            {
                if (_startsOnInputChange[i].start != null)
                {
                    _startsOnInputChange[i].start.Select();
                    return;
                }
            }
        }

        public void SetCurrentStartOnInputChange(Selectable start, Action<InputAction.CallbackContext> onCancel)
        {
            // Clears the whole stack, which drops entries pushed by other screens too.
            _startsOnInputChange.Clear();
            _startsOnInputChange.Add((start, onCancel));
        }

        public void AddCurrentStartOnInputChange(Selectable start, Action<InputAction.CallbackContext> onCancel)
        {
            _startsOnInputChange.Add((start, onCancel));
        }

        public void PopCurrentStartOnInputChange()
        {
            // Popping an empty stack does nothing.
            if (_startsOnInputChange.Count > 0)
            {
                _startsOnInputChange.RemoveAt(_startsOnInputChange.Count - 1);
            }
        }
    }
}
