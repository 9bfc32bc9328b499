/*
 * Sets every renderer below this object, inactive ones included, to one material. It can later
 * restore them from a map of each renderer's first-seen materials.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Puts one material on every renderer below this object and can put the original ones back.
    /// </summary>
    public class ReplaceAllMaterials : MonoBehaviour
    {
        private readonly Dictionary<Renderer, Material[]> _originalMaterials = new Dictionary<Renderer, Material[]>();

        public void SetMaterialOnAllChildren(Material material)
        {
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                // Only the first capture is kept, so a second call with another material still
                // restores the true originals. The map is never cleared, not even by a reset.
                if (!_originalMaterials.ContainsKey(renderer))
                {
                    _originalMaterials[renderer] = renderer.sharedMaterials;
                }
                // One slot per original slot: a renderer with 3 materials gets 3 copies.
                Material[] materials = new Material[renderer.sharedMaterials.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = material;
                }
                renderer.sharedMaterials = materials;
            }
        }

        public void ResetMaterialsToOriginal()
        {
            foreach (KeyValuePair<Renderer, Material[]> original in _originalMaterials)
            {
                // Renderers destroyed since the capture compare equal to null in Unity and are
                // skipped.
                if (original.Key != null)
                {
                    original.Key.sharedMaterials = original.Value;
                }
            }
        }
    }
}
