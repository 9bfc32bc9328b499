using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// One information line: its text, marked after its type, and an optional icon.
    /// </summary>
    public class InformationDisplayer : MonoBehaviour
    {
        public TextMeshProUGUI textContainer;
        public Image imageContainer;

        public void SetDisplay(string text, Sprite sprite, DataConfig.UiInformationsType type)
        {
            // An item come into the inventory shows a plus; one left on the floor says so.
            textContainer.text = type == DataConfig.UiInformationsType.InInventory ? "+ " + text : type == DataConfig.UiInformationsType.DropOnFloor ? text + " " + Localization.GetLocalizedString("UI_Info_DropOnFloor") : text;
            imageContainer.sprite = sprite;
            imageContainer.gameObject.SetActive(sprite != null);
        }
    }
}
