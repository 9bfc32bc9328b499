/*
 * Moves the object, and optionally scales it, between start and end poses according to a world
 * unit's progress from the start stage's value to the end stage's value. Start snaps it to the
 * start pose, registers it with WorldUnitPositioningHandler and applies one update straight away.
 * After that, the handler calls UpdateEvolutionPositioning periodically until OnDestroy
 * unregisters the object. hideBefore can additionally deactivate the object while the world unit
 * is below that stage's start value.
 */
using UnityEngine;

namespace SpaceCraft
{
    
    public class WorldUnitPositioning : MonoBehaviour
    {
        public TerraformStage startTerraformStage;
        public TerraformStage endTerraformStage;
        public Vector3 startPosition;
        public Vector3 endPosition;

        [Tooltip("Similar to HideDependingOnTerraStage, but use this if you want to check regularly. Ex : Ocean")]
        public TerraformStage hideBefore;

        public bool changeScale;
        public Vector3 startScale;
        public Vector3 endScale;

        /// <summary>
        /// Static, so every instance shares the cached manager.
        /// </summary>
        private static WorldUnitsHandler worldUnitsHandler;
        private bool hasMadeFirstInit;
        /// <summary>
        /// Last applied progress. Combined with hasMadeFirstInit, it skips re-applying an unchanged
        /// pose.
        /// </summary>
        private float lastLerpValue;

        private void Start()
        {
            if (!changeScale)
            {
                // Without changeScale, both scale ends are pinned to the current scale.
                startScale = transform.localScale;
                endScale = transform.localScale;
            }
            GoToStart();


            WorldUnitPositioningHandler worldUnitPositioningHandler = Managers.GetManager<WorldUnitPositioningHandler>();
            // Without a handler, the object is never registered and stays at its start pose.
            if (worldUnitPositioningHandler == null)
                return;

            worldUnitPositioningHandler.AddToPositionings(this);
            // Applies right away instead of waiting for the handler's first tick. It returns early
            // if units are not yet initialised.
            UpdateEvolutionPositioning();
        }

        public void UpdateEvolutionPositioning()
        {
            if (worldUnitsHandler == null)
            {
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }
            if (worldUnitsHandler == null || !worldUnitsHandler.AreUnitsInited())
                return;

            // The unit type comes only from the start stage, and the end stage contributes just
            // its start value.
            var worldUnit = worldUnitsHandler.GetUnit(startTerraformStage.GetWorldUnitType());
            if (worldUnit == null)
                return;

            var worldValue = worldUnit.GetValue();
            // Clamped to 0..1. For example, a start value of 100, an end value of 300 and a world
            // value of 250 give 0.75.
            var lerpValue = Mathf.InverseLerp(
                startTerraformStage.GetStageStartValue(),
                endTerraformStage.GetStageStartValue(),
                worldValue);

            if (hideBefore != null)
            {
                // The handler keeps calling this method even on inactive objects, so the object
                // reappears once the value reaches the stage.
                if(worldValue < hideBefore.GetStageStartValue()) {
                    gameObject.SetActive(false);
                    return;
                }
                else
                {
                    gameObject.SetActive(true);
                }
            }

            // After the first placement, only a changed value moves it, which skips rewriting a
            // pose already clamped at either end.
            if(!hasMadeFirstInit || lerpValue != lastLerpValue)
            {
                lastLerpValue = lerpValue;
                // Sets the world position, so startPosition and endPosition are world-space
                // coordinates.
                transform.position = Vector3.Lerp(startPosition, endPosition, lerpValue);
                if (changeScale) {
                    transform.localScale = Vector3.Lerp(startScale, endScale, lerpValue);
                }
                hasMadeFirstInit = true;
            }

        }

        public void GoToStart()
        {
            transform.position = startPosition;
            if (changeScale)
            {
                transform.localScale = startScale;
            }
        }

        private void GoToEnd()
        {
            transform.position = endPosition;
            if (changeScale)
            {
                transform.localScale=endScale;
            }
        }

        private void CopyTransformToStartPosition()
        {
            startPosition = transform.position;
        }

        private void CopyTransformToEndPosition()
        {
            endPosition = transform.position;
        }
        private void CopyScaleToStartScale()
        {
            startScale = transform.localScale;
        }

        private void CopyScaleToEndScale()
        {
            endScale = transform.localScale;
        }

        public TerraformStage GetStartTerraStage()
        {
            return startTerraformStage;
        }

        public TerraformStage GetEndTerraStage()
        {
            return endTerraformStage;
        }

        private void OnDestroy()
        {
            // The manager is looked up again here. If it is already gone, there is nothing to
            // unregister from.
            WorldUnitPositioningHandler worldUnitPositioningHandler = Managers.GetManager<WorldUnitPositioningHandler>();
            if (worldUnitPositioningHandler == null)
                return;

            worldUnitPositioningHandler.RemoveFromPositionings(this);
        }
    }
}
