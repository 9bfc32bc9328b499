/*
 * Decides whether a ghost may be placed by polling every BuildConstraint on it and its children
 * every 0.05 s, and tints the ghost with the good or error material when the verdict changes.
 * Placement is valid only if all constraints report respected, and with no constraints it is
 * valid. ConstructibleGhost.Place reads the result through GetPositioningStatus, so it can lag a
 * constraint's change by up to one poll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GhostPlacementChecker : MonoBehaviour
    {
        private bool isPositioningValid;
        private bool previousPositioningStatus;
        private float checkConstraintsEvery = 0.05f;
        private Material ghostMaterialGood;
        private Material ghostMaterialBad;
        private List<BuildConstraint> buildConstraints;
        private ReplaceAllMaterials replaceAllMaterials;

        void Start()
        {
            ghostMaterialGood = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterial();
            ghostMaterialBad = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterialError();
            
            replaceAllMaterials = gameObject.AddComponent<ReplaceAllMaterials>();
            // The ghost starts in the error material, matching previousPositioningStatus
            // defaulting to false.
            replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialBad);
            // The coroutine's first check runs right away, before the list below exists, so it
            // finds no constraints; the direct call after the list is built re-evaluates at once.
            StartCoroutine(CheckPlacementConstraints(checkConstraintsEvery));

            buildConstraints = new List<BuildConstraint>(GetComponentsInChildren<BuildConstraint>());
            CheckPlacement();
        }

        public bool GetPositioningStatus()
        {
            return isPositioningValid;
        }

        private IEnumerator CheckPlacementConstraints(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                CheckPlacement();
                yield return wait;
            }
        }

        private void CheckPlacement()
        {
            isPositioningValid = true;
            if (buildConstraints != null)
            {
                foreach (BuildConstraint constraint in buildConstraints)
                {
                    // Stops at the first failing constraint.
                    if (!constraint.GetIsRespected())
                    {
                        isPositioningValid = false;
                        break;
                    }
                }
            }

            // Materials are swapped only when the verdict flips, not on every poll.
            if (previousPositioningStatus != isPositioningValid)
            {
                if (isPositioningValid)
                {
                    replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialGood);
                }
                else
                {
                    replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialBad);
                }
                previousPositioningStatus = isPositioningValid;
            }
        }
    }
}
