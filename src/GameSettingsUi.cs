/*
 * Builds one row per public field of JsonableGameState using reflection. Each row is named after
 * its field, which lets OnClickValidate find that field again through row.name. ShowGameSettingsUi
 * and SetPresets both rebuild the rows from the current settings object. Validation writes changed
 * values straight into that same object and passes it to onValidateSettings. Presets are asset
 * templates, and GetAllAvailableGameSettings hands out copies of them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// Shows a game's settings, one row a setting (a switch for an on/off one, a slider for a modifier, a drop-down
    /// for the dying consequences), read-only for an existing save or editable for a new one. Validating edited
    /// rows makes the settings Custom.
    /// </summary>
    public class GameSettingsUi : MonoBehaviour
    {
        public TextMeshProUGUI titleText;
        public GameObject rowsContainer;
        public Button validateButton;
        public List<JsonableGameState> presets;
        public OnValidateSettings onValidateSettings;

        private JsonableGameState _settings;
        private GameObject _hiddenWhileShown;
        private bool _editable;

        public List<JsonableGameState> GetAllAvailableGameSettings()
        {
            // Copies, so a chosen preset can be changed without changing the preset itself.
            List<JsonableGameState> copies = new List<JsonableGameState>();
            foreach (JsonableGameState preset in presets)
            {
                JsonableGameState copy = Instantiate(preset);
                copy.ConvertStringsToEnum();
                copies.Add(copy);
            }
            return copies;
        }

        /// <summary>
        /// Replaces the settings being shown and rebuilds the rows. Later edits go into this object
        /// itself, not into a copy.
        /// </summary>
        public void SetPresets(JsonableGameState settings)
        {
            _settings = settings;
            DisplaySettings();
        }

        public void ShowGameSettingsUi(bool editable, GameObject hiddenWhileShown, string title)
        {
            _editable = editable;
            _hiddenWhileShown = hiddenWhileShown;
            // The object given here is hidden now and shown again by OnHideGameSettingsUi, so it
            // must not be null.
            _hiddenWhileShown.SetActive(false);
            titleText.text = title;
            validateButton.gameObject.SetActive(editable);
            gameObject.SetActive(true);
            DisplaySettings();
        }

        public void OnHideGameSettingsUi()
        {
            gameObject.SetActive(false);
            if (_hiddenWhileShown != null)
            {
                _hiddenWhileShown.SetActive(true);
            }
        }

        public void OnClickValidate()
        {
            for (int i = 0; i < rowsContainer.transform.childCount; i++)
            {
                Transform row = rowsContainer.transform.GetChild(i);
                TMP_Dropdown dropdown = row.GetComponent<TMP_Dropdown>();
                // Reads each row's value from the control it carries: a Toggle gives a bool, a
                // Slider gives a float, and otherwise the dropdown gives the text of its selected
                // option. These match the types DisplaySettings created.
                object value = row.GetComponent<Toggle>() != null ? row.GetComponent<Toggle>().isOn : row.GetComponent<Slider>() != null ? row.GetComponent<Slider>().value : dropdown.options[dropdown.value].text;
                FieldInfo field = typeof(JsonableGameState).GetField(row.name);
                // Boxed values are compared with Equals, so only a value that changed is written
                // and switches the mode to Custom. For example, a float left at 1 changes nothing.
                if (!value.Equals(field.GetValue(_settings)))
                {
                    field.SetValue(_settings, value);
                    _settings.gameMode = DataConfig.GameSettingMode.Custom;
                }
            }
            onValidateSettings(_settings);
            OnHideGameSettingsUi();
        }

        private void DisplaySettings()
        {
            // Uses DestroyImmediate because a deferred Destroy would keep the old rows as children
            // until the end of the frame. Both the building loop and OnClickValidate would then
            // still see them.
            for (int i = rowsContainer.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(rowsContainer.transform.GetChild(i).gameObject);
            }

            foreach (FieldInfo field in typeof(JsonableGameState).GetFields())
            {
                // Only bool fields, float fields and the dying-consequences label get a row; every
                // other field is skipped.
                if (field.FieldType != typeof(bool) && field.FieldType != typeof(float) && field.Name != nameof(JsonableGameState.dyingConsequencesLabel))
                {
                    continue;
                }
                GameObject row = new GameObject(field.Name);
                row.transform.SetParent(rowsContainer.transform);
                TextMeshProUGUI text = row.AddComponent<TextMeshProUGUI>();
                string label = Readable.GetGameSettingsLabel(field.Name) + " : ";
                // The label shows the readable name followed by the value, such as "name : True".
                // Each control's listener rewrites the label when its value changes.
                text.text = label + field.GetValue(_settings);
                if (field.FieldType == typeof(bool))
                {
                    Toggle toggle = row.AddComponent<Toggle>();
                    toggle.isOn = (bool)field.GetValue(_settings);
                    toggle.interactable = _editable;
                    toggle.onValueChanged.AddListener(isOn => text.text = label + isOn);
                }
                else if (field.FieldType == typeof(float))
                {
                    Slider slider = row.AddComponent<Slider>();
                    // Every float setting gets the range 0 to 3, since Slider's minimum defaults
                    // to 0. A stored value outside that range is clamped when it is assigned.
                    slider.maxValue = 3;
                    slider.value = (float)field.GetValue(_settings);
                    slider.interactable = _editable;
                    slider.onValueChanged.AddListener(value => text.text = label + value);
                }
                else
                {
                    TMP_Dropdown dropdown = row.AddComponent<TMP_Dropdown>();
                    // The options are the enum's member names, so the stored label has to equal
                    // one of them. FindIndex returns -1 when it matches none.
                    dropdown.AddOptions(new List<string>(Enum.GetNames(typeof(DataConfig.GameSettingDyingConsequences))));
                    dropdown.value = dropdown.options.FindIndex(option => option.text == _settings.dyingConsequencesLabel);
                    dropdown.interactable = _editable;
                    dropdown.onValueChanged.AddListener(index => text.text = label + dropdown.options[index].text);
                }
            }
        }
    }
}
