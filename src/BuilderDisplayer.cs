using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// HUD part of the builder: the icon shown while the ghost is snapped.
    /// </summary>
    public class BuilderDisplayer : MonoBehaviour
    {
        public GameObject snapsIcon;

        public void SetSnapsIconStatus(bool snapped)
        {
            snapsIcon.SetActive(snapped);
        }
    }
}
