/*
 * Lets a ghost replace an existing panel: it finds the nearest panel of the configured type along
 * the aim ray, moves the ghost onto it and previews that panel locally as WallNull. Each
 * LateUpdate first cancels the previous frame's preview, so at most one panel shows the preview at
 * a time. The ghost's Place reads GetAimedAtPanel and GetAssociatedSubPanelType to commit the
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintSamePanel : BuildConstraint
    {
        public DataConfig.BuildPanelType panelType;
        public DataConfig.BuildPanelSubType panelSubType;

        private int distanceHitLimit = 15;
        private PlayerAimController playerAimController;
        private Panel aimedAtPanel;
        private Panel previousAimedAtPanel;

        private void Start()
        {
            base.Start();
        }

        private void LateUpdate()
        {
            if (gameObject.GetComponent<ConstructibleGhost>() == null) return;
            if (playerAimController == null)
            {
                playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
            }
            if (playerAimController != null)
            {
                ResetPreviousAimAtPanel();
                // There is no layer mask, and RaycastAll returns hits in no guaranteed order, so
                // hitDistance tracks the nearest match.
                List<RaycastHit> hitInfos = new List<RaycastHit>(Physics.RaycastAll(playerAimController.GetAimRay(), distanceHitLimit));
                // Starts far above the 15-unit range so the first matching hit always wins.
                float hitDistance = 1e+15f;

                bool sameTypedPanelFound = false;
                foreach(RaycastHit hitInfo in hitInfos)
                {
                    Panel panel = hitInfo.collider.gameObject.GetComponent<Panel>();
                    // Only the panel type is compared; panelSubType is what gets applied on
                    // placement.
                    if (panel != null && hitInfo.distance < hitDistance && panel.GetPanelType() == panelType)
                    {
                        aimedAtPanel = panel;
                        sameTypedPanelFound = true;
                        // A nearer match found later in the list cancels the preview set for an
                        // earlier, farther one.
                        ResetPreviousAimAtPanel();
                        hitDistance = hitInfo.distance;
                        transform.position = hitInfo.collider.gameObject.transform.position;
                        transform.rotation = hitInfo.collider.gameObject.transform.rotation;
                        previousAimedAtPanel = aimedAtPanel;
                        previousAimedAtPanel.ChangePanelLocally(DataConfig.BuildPanelSubType.WallNull);
                    }
                }
                // aimedAtPanel is not cleared when nothing matches, so it keeps the last panel
                // found while the flag blocks placement.
                isConstraintRespected = sameTypedPanelFound;
            }
        }

        /// <summary>
        /// Cancels the local preview and forgets the panel; a second call does nothing.
        /// </summary>
        public void ResetPreviousAimAtPanel()
        {
            if (previousAimedAtPanel != null)
            {
                previousAimedAtPanel.CancelLocalPanel();
                previousAimedAtPanel = null;
            }
        }

        public Panel GetAimedAtPanel()
        {
            return aimedAtPanel;
        }

        public DataConfig.BuildPanelSubType GetAssociatedSubPanelType()
        {
            return panelSubType;
        }
    }
}
