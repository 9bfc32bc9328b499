/*
 * Shows two on/off buttons, where only the button for the state not in force is clickable. OnClick
 * updates the buttons, then raises uiOnOffButtonsClick with the chosen state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiOnOffButtons : MonoBehaviour
    {
        public Button buttonOn;
        public Button buttonOff;
        public event UiOnOffButtonsClick uiOnOffButtonsClick;

        public void OnClick(bool isOn)
        {
            SetStatusOfOnOffButtons(isOn);
            uiOnOffButtonsClick?.Invoke(isOn);
        }

        public void SetStatusOfOnOffButtons(bool isOn)
        {
            // The button of the current state is not clickable again.
            buttonOn.interactable = !isOn;
            buttonOff.interactable = isOn;
        }
    }
}
