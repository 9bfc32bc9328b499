/*
 * Shows or hides this object and scales it horizontally to a range, keeping its height.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class RangeViewer : MonoBehaviour
    {
        public void SetRange(float _range)
        {
            // The length of (r, r, r) is r·√3, so a range of 10 gives a scale of about 17.32.
            var newRangeScale = Vector3.Distance(Vector3.zero, new Vector3(_range, _range, _range));
            gameObject.transform.localScale = new Vector3(newRangeScale, gameObject.transform.localScale.y, newRangeScale);
        }

        public void SetDisplayStatus(bool _show)
        {
            gameObject.SetActive(_show);
        }
    }
}
