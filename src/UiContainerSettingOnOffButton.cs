/*
 * Maps an int setting onto on/off buttons: any nonzero initial value shows as on, and clicks
 * report 1 for on and 0 for off.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class UiContainerSettingOnOffButton : UiContainerSetting
    {
        public UiOnOffButtons uiOnOffButtons;

        protected override void SetUiSettingWorldObjectImplementation(int initialValue)
        {
            uiOnOffButtons.uiOnOffButtonsClick += OnClickOnOffButtons;
            uiOnOffButtons.SetStatusOfOnOffButtons(initialValue != 0);
        }

        private void OnClickOnOffButtons(bool isOn)
        {
            _callback?.Invoke(isOn ? 1 : 0);
        }
    }
}
