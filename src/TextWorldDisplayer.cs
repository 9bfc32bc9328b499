using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A text placed in the world, facing the one who looks at it. HideText (the UI toggled off)
    /// keeps it hidden.
    /// </summary>
    public class TextWorldDisplayer : MonoBehaviour
    {
        public static bool HideText;

        public TMP_Text textContainer;

        public void ShowTo(string text, Vector3 position, GameObject lookingAt)
        {
            if (HideText)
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
