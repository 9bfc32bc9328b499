/*
 * Removes this object's mesh filter and renderer at start, so it stops drawing.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class HideMeshRendererOnStart : MonoBehaviour
    {
        void Start()
        {
            Destroy(GetComponent<MeshFilter>());
            Destroy(GetComponent<MeshRenderer>());
        }
    }
}
