/*
 * Shows a group's image with an optional loader, and can spin the image each frame until a later
 * call turns spinning off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupLoadingDisplayer : MonoBehaviour
    {
        public Image groupImage;
        public GameObject loader;

        private bool _rotate;

        private void Update()
        {
            if (_rotate)
            {
                // Spins clockwise at 90 degrees per second whatever the frame rate, since the
                // angle is scaled by deltaTime.
                groupImage.transform.Rotate(0f, 0f, -90f * Time.deltaTime);
            }
        }

        public void SetDisplayLoadingGroup(Group group, bool rotate, Sprite imageToShow)
        {
            // This overload always shows the loader; a non-null sprite then replaces the group's
            // image.
            SetDisplayLoadingGroup(group, rotate, true);
            if (imageToShow != null)
            {
                groupImage.sprite = imageToShow;
            }
        }

        public void SetDisplayLoadingGroup(Group group, bool rotate, bool showLoader)
        {
            groupImage.sprite = group != null ? group.GetImage() : null;
            // Clears any rotation left over from an earlier spinning display.
            groupImage.transform.localRotation = Quaternion.identity;
            _rotate = rotate;
            loader.SetActive(showLoader);
        }
    }
}
