/*
 * Hides or shows an object's enabled child mesh renderers depending on whether anything on the
 * occlusion mask lies between the player and the object. After a random delay it hands its
 * renderers to MeshOccluderHandler, which calls TryToOcclude on a few occluders each frame.
 * SetRenderersStatus touches renderers only when the requested state changes. On destruction it
 * unregisters itself from the handler.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MeshOccluder : MonoBehaviour
    {
        private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
        private bool previousShow = false;
        private bool firstInit = true;

        private void Start()
        {
            // The random 0.5 to 2 second delay spreads the registration of many occluders over
            // several frames.
            Invoke(nameof(RegisterMeshOccluder), Random.Range(0.5f, 2f));
        }

        private void RegisterMeshOccluder()
        {
            List<MeshRenderer> renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
            foreach (MeshRenderer currentRenderer in renderers)
            {
                // Only renderers enabled at registration time are managed, so renderers disabled
                // elsewhere are left alone.
                if (currentRenderer.enabled)
                {
                    meshRenderers.Add(currentRenderer);
                }
            }
            Managers.GetManager<MeshOccluderHandler>().AddToMeshOccluders(this, meshRenderers);
        }

        public void TryToOcclude(Vector3 playerObjectPosition, int occlusionMask)
        {
            // Only the object's pivot is tested, and one hit anywhere on the segment hides every
            // managed renderer.
            if (Physics.Linecast(playerObjectPosition, transform.position, out RaycastHit hit, occlusionMask))
            {
                SetRenderersStatus(false);
            }
            else
            {
                SetRenderersStatus(true);
            }
        }

        public void SetRenderersStatus(bool show)
        {
            // firstInit forces the first call through; without it, a first call with false would
            // match the initial previousShow and be skipped.
            if (show == previousShow && !firstInit)
                return;

            foreach (MeshRenderer currentRenderer in meshRenderers)
            {
                if (currentRenderer != null)
                {
                    currentRenderer.enabled = show;
                }
            }

            previousShow = show;
            firstInit = false;
        }

        private void OnDestroy()
        {
            // Skips unregistering while the scene is unloading.
            if (this.gameObject.scene.isLoaded)
            {
                MeshOccluderHandler meshOccluderHandler = Managers.GetManager<MeshOccluderHandler>();
                if (meshOccluderHandler != null)
                {
                    meshOccluderHandler.RemoveFromMeshOccluders(this);
                }
            }
        }
    }
}
