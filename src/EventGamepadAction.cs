/*
 * Lets a gamepad act on a UI element. Submit calls the stored callback with a null world object,
 * the group and this object's sibling index. The pin input calls the optional pin callback, but
 * only while this object is the selected one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    public class EventGamepadAction : MonoBehaviour, ISubmitHandler
    {
        private Action<WorldObject, Group, int> _callback;
        private Action<WorldObject, Group, int> _pinCallback;
        private Group _group;

        public void SetEventGamepadAction(Action<WorldObject, Group, int> callback, Group group, Action<WorldObject, Group, int> pinCallback = null)
        {
            _callback = callback;
            _group = group;
            _pinCallback = pinCallback;
            // Subscribes only when a pin callback is given, which matches the check in OnDestroy
            // that unsubscribes.
            if (_pinCallback != null)
            {
                GamepadConfig.Instance.pinInput.action.performed += OnPin;
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            _callback(null, _group, transform.GetSiblingIndex());
        }

        private void OnPin(InputAction.CallbackContext context)
        {
            if (EventSystem.current.currentSelectedGameObject == gameObject)
            {
                _pinCallback(null, _group, transform.GetSiblingIndex());
            }
        }

        private void OnDestroy()
        {
            // Instance can already be null here when GamepadConfig was destroyed before this
            // object.
            if (_pinCallback != null && GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.pinInput.action.performed -= OnPin;
            }
        }
    }
}
