using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// One information line: its text and an optional icon.
    /// </summary>
    public class InformationDisplayer : MonoBehaviour
    {
        public TextMeshProUGUI textContainer;
        public Image imageContainer;

        public void SetDisplay(string text, Sprite sprite, DataConfig.UiInformationsType type)
        {
            textContainer.text = text;
            imageContainer.sprite = sprite;
            imageContainer.gameObject.SetActive(sprite != null);
        }
    }
}
