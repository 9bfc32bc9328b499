using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The game's input actions in one place, as the project-wide actions asset holds them: found by the names the scenes give
    /// them, enabled from the start.
    /// </summary>
    public static class Controls
    {
        static readonly string[] Names =
        {
            "Action", "CancelAction", "RotateObject", "AccessibilityKey", "DeconstructMode", "Move", "Run", "Jump",
            "SendText", "Navigation", "Decode", "ColorNavigate", "ColorHue", "SkipIntro",
            "GamepadUsed", "MouseUsed", "Cancel", "Pin", "SaveDelete", "SaveDetails", "PressF1",
        };

        public static void Build()
        {
            InputActionAsset actions = ScriptableObject.CreateInstance<InputActionAsset>();
            foreach (string name in Names)
            {
                actions.AddAction(name);
            }
            actions.Enable();
            InputSystem.actions = actions;
        }

        public static InputAction Get(string name) => InputSystem.actions.FindAction(name);

        public static InputActionReference Reference(string name) => InputActionReference.Create(Get(name));
    }
}
