/*
 * Pairs a TMP drop-down with a parallel list of descriptions, so the description text follows the
 * selected option. A change made by the user also fires onChangeSelection, while SelectOption
 * changes the value silently.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// A drop-down whose options each carry a description, shown for the selected option.
    /// </summary>
    public class UiDropDownAndHover : MonoBehaviour
    {
        public TMP_Dropdown dropdown;
        public TextMeshProUGUI descriptionText;
        public OnChangeSelection onChangeSelection;

        /// <summary>
        /// Indexed like the drop-down's options. Names and descriptions must be added one for one,
        /// or the lookups go out of step.
        /// </summary>
        private List<string> _descriptions = new List<string>();

        private void Awake()
        {
            dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        public void ClearOptions()
        {
            dropdown.ClearOptions();
            _descriptions.Clear();
        }

        public void AddOptions(List<string> optionNames, List<string> optionDescriptions)
        {
            dropdown.AddOptions(optionNames);
            _descriptions.AddRange(optionDescriptions);
        }

        public void SelectOption(int index)
        {
            dropdown.SetValueWithoutNotify(index);
            // Reads the drop-down's own value, which it may have clamped, rather than the index
            // passed in.
            descriptionText.text = _descriptions[dropdown.value];
        }

        public Selectable GetSelectable()
        {
            return dropdown;
        }

        private void OnValueChanged(int index)
        {
            descriptionText.text = _descriptions[index];
            onChangeSelection?.Invoke(index);
        }
    }
}
