/*
 * Base for a settings row. The row's label is localized in Start. SetUiSettingWorldObject stores a
 * callback that receives the setting as an int, then hands the initial value to a virtual hook
 * that subclasses use to set up their control.
 */
using System;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class UiContainerSetting : MonoBehaviour
    {
        public DataConfig.UiSettingType settingType;
        protected Action<int> _callback;
        public string localisationLabelIdentifier;
        public TextMeshProUGUI localisationLabelText;

        public DataConfig.UiSettingType GetSettingType()
        {
            return settingType;
        }

        private void Start()
        {
            localisationLabelText.text = Localization.GetLocalizedString(localisationLabelIdentifier);
        }

        public void SetUiSettingWorldObject(Action<int> callback, int initialValue)
        {
            // Stored before the hook runs so a subclass can rely on _callback during setup.
            _callback = callback;
            SetUiSettingWorldObjectImplementation(initialValue);
        }

        /// <summary>
        /// The base version does nothing, so a row without an override shows only its label.
        /// </summary>
        protected virtual void SetUiSettingWorldObjectImplementation(int initialValue)
        {
        }
    }
}
