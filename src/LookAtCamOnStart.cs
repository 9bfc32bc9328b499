/*
 * Turns to face the main camera each time its renderer becomes visible.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class LookAtCamOnStart : MonoBehaviour
    {
        void OnBecameVisible()
        {
            transform.LookAt(Camera.main.transform);
        }
    }
}
