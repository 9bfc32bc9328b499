/*
 * Moves a ghost to where the player's aim ray hits a surface within 30 units, and allows placement
 * only when that surface carries one of the allowed tags, or any surface when the list is null or
 * empty. The aim controller is fetched lazily from ConstructibleGhost. When
 * rotateWithRaycastNormal is set, the ghost is re-tilted to the hit normal once the hit point has
 * moved far enough.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintOnSurfaces : BuildConstraint
    {
        public List<DataConfig.HomemadeTag> allowedTaggedSurfaces;
        public bool rotateWithRaycastNormal;
        private PlayerAimController playerAimController;
        private Vector3 positionSticked;
        private GameObject previousGameObjectAimed;
        /// <summary>
        /// Raycast range in world units.
        /// </summary>
        private int distanceHitLimit = 30;
        private int layerMask;
        private Vector3 previousHitPoint;

        private void Start()
        {
            // Hits every layer except those in GameConfig.commonIgnoredLayers.
            layerMask = ~(LayerMask.GetMask(GameConfig.commonIgnoredLayers));
            base.Start();
        }

        private void LateUpdate()
        {
            // Retried each frame until found, so a ghost initialised after Start still gets its
            // controller.
            if(playerAimController == null && gameObject.GetComponent<ConstructibleGhost>() != null)
            {
                playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
            }
            if (playerAimController != null)
            {
                bool authorizedSurfaceFound = false;
                if (Physics.Raycast(playerAimController.GetAimRay(), out RaycastHit hitInfo, distanceHitLimit, layerMask))
                {
                    // Returns before the result below is written, so isConstraintRespected keeps
                    // its previous value for that frame.
                    if (hitInfo.transform.gameObject == previousGameObjectAimed) return;
                    if (allowedTaggedSurfaces != null && allowedTaggedSurfaces.Count > 0)
                    {
                        // The tag must sit on the hit collider's own GameObject; a tag on a parent
                        // is not found.
                        if (hitInfo.collider.gameObject.TryGetComponent(out HomemadeTag allowedSurface))
                        {
                            foreach (DataConfig.HomemadeTag tag in allowedTaggedSurfaces)
                            {
                                if (allowedSurface.GetHomemadeTag() == tag)
                                {
                                    // This flag is true when an allowed surface was hit, and it
                                    // becomes the constraint result.
                                    authorizedSurfaceFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        authorizedSurfaceFound = true;
                    }

                    // The ghost follows the hit point even on a forbidden surface; only the
                    // rotation and the result depend on the tag.
                    transform.localPosition = hitInfo.point;
                    if (authorizedSurfaceFound)
                    {
                        // Re-aligning only after the hit point moves more than 0.2 units from the
                        // last alignment keeps small jitter from spinning the ghost.
                        if (rotateWithRaycastNormal && Vector3.Distance(previousHitPoint, hitInfo.point) > 0.2f)
                        {
                            // First cancels the current tilt by bringing the ghost's up axis back
                            // to world up, then turns local up onto the hit normal expressed in
                            // local space.
                            transform.rotation = transform.rotation * Quaternion.FromToRotation(transform.up, Vector3.up);
                            Vector3 local = transform.InverseTransformDirection(hitInfo.normal);
                            transform.localRotation = transform.localRotation * Quaternion.FromToRotation(Vector3.up, local);
                            previousHitPoint = hitInfo.point;
                        }
                    }
                }
                // A miss leaves the flag false, so aiming at nothing or beyond 30 units blocks
                // placement and leaves the ghost where it was.
                isConstraintRespected = authorizedSurfaceFound;
            }
        }
    }
}
