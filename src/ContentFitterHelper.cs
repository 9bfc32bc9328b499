/*
 * Rebuilds this object's UI layout at most once per frame. SetUpdate only sets a flag; LateUpdate
 * then forces an immediate rebuild of the RectTransform and clears the flag, so several requests
 * in one frame cost one rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class ContentFitterHelper : MonoBehaviour
    {
        private bool _shouldUpdate;

        public void SetUpdate()
        {
            _shouldUpdate = true;
        }

        private void LateUpdate()
        {
            if (_shouldUpdate)
            {
                _shouldUpdate = false;
                LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            }
        }
    }
}
