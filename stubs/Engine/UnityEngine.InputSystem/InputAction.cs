// Stand-in for the Input System package: actions performed by the host as a device would, action assets.
using System;
using System.Collections.Generic;
namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            InputAction _action;
            InputActionPhase _phase;
            internal CallbackContext(InputAction action, InputActionPhase phase) { _action = action; _phase = phase; }
            public InputAction action => _action;
            public T ReadValue<T>() where T : struct => _action == null ? default : _action.ReadValue<T>();
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name { get; }
        public bool enabled { get; private set; }

        object _value;
        bool _pressed;

        public InputAction(string name = null) { this.name = name; }

        public void Enable() => enabled = true;
        internal void Disable()
        {
            Release();
            enabled = false;
        }

        public void Perform(object value = null)
        {
            if (!enabled)
                return;
            _value = value ?? 1f;
            _pressed = true;
            Notify(started, InputActionPhase.Started);
            Notify(performed, InputActionPhase.Performed);
        }

        public void Release()
        {
            if (!enabled || !_pressed)
                return;
            _pressed = false;
            _value = null;
            Notify(canceled, InputActionPhase.Canceled);
        }

        void Notify(Action<CallbackContext> callbacks, InputActionPhase phase)
        {
            try { callbacks?.Invoke(new CallbackContext(this, phase)); }
            catch (Exception exception) { Debug.LogException(exception); }
        }

        public T ReadValue<T>() where T : struct
        {
            if (!enabled || _value == null)
                return default;
            // A value of another type that cannot convert gives default here; the Input System
            // throws on a mismatched value type.
            if (_value is T t)
                return t;
            if (_value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)Convert.ChangeType(_value, typeof(T));
            return default;
        }

        public bool IsPressed() => enabled && _pressed;
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputAction> _actions = new List<InputAction>();
        internal IEnumerable<InputAction> Actions => _actions;
        public InputAction AddAction(string name)
        {
            var action = new InputAction(name);
            _actions.Add(action);
            return action;
        }
        public InputAction FindAction(string name) => _actions.Find(action => string.Equals(action.name, name, StringComparison.OrdinalIgnoreCase));
        public void Enable() => _actions.ForEach(action => action.Enable());
        public void Disable() => _actions.ForEach(action => action.Disable());
    }

    public static class InputSystem
    {
        public static InputActionAsset actions { get; set; }
    }

    public class InputActionReference : ScriptableObject
    {
        InputAction _action;
        public InputAction action => _action;
        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference._action = action;
            return reference;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;
        readonly System.Collections.Generic.Dictionary<InputAction, System.Action<InputAction.CallbackContext>> _handlers = new();

        void OnEnable()
        {
            foreach (var action in actions.Actions)
                action.performed += _handlers[action] = context => gameObject.SendMessage("On" + action.name);
        }

        void OnDisable()
        {
            foreach (var pair in _handlers)
                pair.Key.performed -= pair.Value;
            _handlers.Clear();
        }
    }
}
