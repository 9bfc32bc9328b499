/*
 * Acts only when a controller is in use. It puts UI focus on the given object and shows the select
 * button object, plus the pin button object if asked. With selectNow false, focus moves only when
 * nothing is selected yet.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class WindowsGamepadHandler : MonoBehaviour
    {
        public GameObject selectButton;
        public GameObject pinButton;

        public void SelectForController(GameObject gameObjectToSelect, bool selectNow = true, bool pin = false)
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                return;
            }
            if (selectNow || EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.SetSelectedGameObject(gameObjectToSelect);
            }
            // The pin button is hidden whenever pin is false, so each call resets it.
            pinButton.SetActive(pin);
            SetSelectButtonActive(true);
        }

        public void SetSelectButtonActive(bool active)
        {
            selectButton.SetActive(active);
        }
    }
}
