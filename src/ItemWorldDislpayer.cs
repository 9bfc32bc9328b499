using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The name of an aimed item, shown at the item and facing the one who looks at it.
    /// </summary>
    public class ItemWorldDislpayer : MonoBehaviour
    {
        public TMP_Text textContainer;

        public void ShowTo(string text, Vector3 position, GameObject lookingAt)
        {
            if (TextWorldDisplayer.HideText)
            {
                return;
            }
            textContainer.text = text;
            textContainer.transform.position = position;
            textContainer.transform.rotation = Quaternion.LookRotation(position - lookingAt.transform.position);
            textContainer.gameObject.SetActive(true);
        }

        public void Hide()
        {
            textContainer.gameObject.SetActive(false);
        }
    }
}
