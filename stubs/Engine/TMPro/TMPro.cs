// Stand-in for TextMesh Pro: text components, input field and dropdown as state holders with real events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// Only stores the string here, whereas TextMesh Pro also marks the text for a mesh
        /// rebuild.
        /// </summary>
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string _text = "";

        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (_text == value)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField() => Select();
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public TMP_Text captionText;
        int _value;

        public int value { get => _value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool notify)
        {
            int v = options.Count == 0 ? 0 : Math.Clamp(input, 0, options.Count - 1);
            if (_value == v)
                return;
            _value = v;
            RefreshShownValue();
            if (notify)
                onValueChanged.Invoke(v);
        }

        public void AddOptions(List<string> list) { foreach (var s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        void RefreshShownValue() { if (captionText) captionText.text = options.Count > _value ? options[_value].text : ""; }
        /// <summary>
        /// Unlike TMP_Dropdown, whose ClearOptions also refreshes the caption, this leaves
        /// captionText showing its old text.
        /// </summary>
        public void ClearOptions() { options.Clear(); _value = 0; }
    }
}
