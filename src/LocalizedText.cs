/*
 * Writes the localized string for textId into a TextMeshPro or legacy UI Text on the same object
 * when it wakes. When this object has a ContentSizeFitter, it also tells a parent
 * ContentFitterHelper to update.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace SpaceCraft
{
    public class LocalizedText : MonoBehaviour
    {
        public string textId;

        private bool _updateCanvases;

        private void Awake()
        {
            textId = textId.Trim();

            // Checked once here; both components must be present at Awake for later updates to
            // notify the helper.
            _updateCanvases = GetComponent<ContentSizeFitter>() != null && GetComponentInParent<ContentFitterHelper>() != null;

            UpdateTranslation();
        }

        public void ChangeTextId(string newTextId)
        {
            // Does not refresh the text; call UpdateTranslation afterwards.
            textId = newTextId.Trim();
        }

        public void UpdateTranslation()
        {
            if (textId == null || textId == "")
            {
                return;
            }

            string result = Localization.GetLocalizedString(textId);

            // An empty result, from a missing key or a failed load, leaves the current text
            // unchanged.
            if (result != null && result != "")
            {
                TextMeshProUGUI textMeshProUGUI = GetComponent<TextMeshProUGUI>();

                if (textMeshProUGUI != null)
                {
                    textMeshProUGUI.text = result;
                }
                else
                {
                    Text text = GetComponent<Text>();

                    if (text != null)
                    {
                        text.text = result;
                    }
                }

                if (_updateCanvases && GetComponentInParent<ContentFitterHelper>() != null)
                {
                    GetComponentInParent<ContentFitterHelper>().SetUpdate();
                }
            }
        }
    }
}
