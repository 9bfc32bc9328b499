/*
 * Shows a single popup by copying its icon and text, activating itself and its nearest Canvas, and
 * scheduling its own hide after the popup's display time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PopupDisplayer : MonoBehaviour
    {
        public Image iconContainer;
        public TextMeshProUGUI textPlaceholder;

        public void Pop(PopupData _popupData)
        {
            iconContainer.sprite = _popupData.icon;
            textPlaceholder.text = _popupData.text;
            gameObject.SetActive(true);
            // The includeInactive flag lets this find and wake the Canvas even while that Canvas
            // is switched off; index 0 is the nearest match up the hierarchy.
            GetComponentsInParent<Canvas>(true)[0].gameObject.SetActive(true);
            // A popup replaced early drops the older timer, so only its own hides it.
            CancelInvoke("HideAfterDelay");
            Invoke("HideAfterDelay", _popupData.displayTime);
        }

        private void HideAfterDelay()
        {
            gameObject.SetActive(false);
        }

        public void HideNow()
        {
            gameObject.SetActive(false);
        }

        public bool GetIsActivePopup()
        {
            return gameObject.activeSelf;
        }
    }
}
