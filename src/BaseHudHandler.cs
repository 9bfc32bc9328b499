using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The HUD text under the cursor: a localized code, optionally followed by a group name, shown
    /// until cleared or for a given time.
    /// </summary>
    public class BaseHudHandler : MonoBehaviour
    {
        public TextMeshProUGUI textCursor;

        private string _currentCode = "";

        public void DisplayCursorText(string textCode, float timeToDisplay = 0, Group group = null)
        {
            CancelInvoke(nameof(CleanCursorText));
            _currentCode = textCode;
            string text = string.IsNullOrEmpty(textCode) ? "" : Localization.GetLocalizedString(textCode);
            if (group != null)
            {
                text = (text == "" ? "" : text + " ") + Readable.GetGroupName(group);
            }
            textCursor.text = text;
            if (timeToDisplay > 0)
            {
                Invoke(nameof(CleanCursorText), timeToDisplay);
            }
        }

        public void CleanCursorTextIfCode(string textCode)
        {
            if (_currentCode == textCode)
            {
                CleanCursorText();
            }
        }

        private void CleanCursorText()
        {
            _currentCode = "";
            textCursor.text = "";
        }
    }
}
