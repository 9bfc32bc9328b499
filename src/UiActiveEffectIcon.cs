using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// HUD icon of an effect on the player, with a fill showing the part of its duration left.
    /// </summary>
    public class UiActiveEffectIcon : MonoBehaviour
    {
        public Image image;
        public Image durationImage;

        public void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
        }

        public void SetDurationAmount(float amount)
        {
            durationImage.fillAmount = amount;
        }
    }
}
