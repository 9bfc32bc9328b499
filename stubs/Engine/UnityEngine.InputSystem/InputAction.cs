// Stand-in for the Input System package: actions performed by the host as a device would, action maps and assets.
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
            public bool started => _phase == InputActionPhase.Started;
            public bool performed => _phase == InputActionPhase.Performed;
            public bool canceled => _phase == InputActionPhase.Canceled;
            public T ReadValue<T>() where T : struct => _action == null ? default : _action.ReadValue<T>();
            public bool ReadValueAsButton() => _action != null && _action.IsPressed();
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name { get; }
        public bool enabled { get; private set; }

        object _value;
        bool _pressed;
        int _pressedFrame = -1;
        int _releasedFrame = -1;

        public InputAction(string name = null) { this.name = name; }

        public void Enable() => enabled = true;

        public void Disable()
        {
            if (!enabled)
                return;
            if (_pressed)
                Release();
            enabled = false;
        }

        public void Perform(object value = null)
        {
            if (!enabled)
                return;
            _value = value ?? 1f;
            _pressed = true;
            _pressedFrame = InputFrame();
            started?.Invoke(new CallbackContext(this, InputActionPhase.Started));
            performed?.Invoke(new CallbackContext(this, InputActionPhase.Performed));
        }

        public void Release()
        {
            if (!enabled || !_pressed)
                return;
            _pressed = false;
            _value = null;
            _releasedFrame = InputFrame();
            canceled?.Invoke(new CallbackContext(this, InputActionPhase.Canceled));
        }

        static int InputFrame() => EngineLoop.InStep ? Time.frameCount : Time.frameCount + 1;

        public T ReadValue<T>() where T : struct
        {
            if (!enabled || _value == null)
                return default;
            if (_value is T t)
                return t;
            if (_value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)Convert.ChangeType(_value, typeof(T));
            return default;
        }

        public bool IsPressed() => enabled && _pressed;
        public bool WasPressedThisFrame() => enabled && _pressedFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => enabled && _releasedFrame == Time.frameCount;
    }

    public class InputActionMap
    {
        readonly List<InputAction> _actions = new List<InputAction>();
        public string name { get; }
        public IReadOnlyList<InputAction> actions => _actions;
        public bool enabled { get; private set; }

        public InputActionMap(string name = null) { this.name = name; }

        public InputAction AddAction(string name)
        {
            var action = new InputAction(name);
            _actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionName, bool throwIfNotFound = false)
        {
            var action = _actions.Find(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionName}' in map '{name}'");
            return action;
        }

        public void Enable() { enabled = true; foreach (var a in _actions) a.Enable(); }
        public void Disable() { enabled = false; foreach (var a in _actions) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> _maps = new List<InputActionMap>();
        public IReadOnlyList<InputActionMap> actionMaps => _maps;

        public InputActionMap AddActionMap(string mapName)
        {
            var map = new InputActionMap(mapName);
            _maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = _maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
                throw new ArgumentException($"No action map '{nameOrId}'");
            return map;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
                action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else
                foreach (var map in _maps)
                    if ((action = map.FindAction(actionNameOrId)) != null)
                        break;
            if (action == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'");
            return action;
        }

        public void Enable() { foreach (var m in _maps) m.Enable(); }
        public void Disable() { foreach (var m in _maps) m.Disable(); }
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
