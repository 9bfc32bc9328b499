/*
 * Base asset for changes driven by terraformation progress. The start and stop stages define the
 * range, and the handler converts world unit values into a 0..1 progress. Subclasses override
 * SetEvolutionnerLerpValue to apply a change and call the base version to record the value.
 * IsLerpValueTheSameAsBefore lets them skip repeats, and InitEvolutionner must run first so the
 * first value is always applied.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class TerraformationEvolutionnerData: ScriptableObject
    {
        [Tooltip("Change will start after TerraformStage startvalue")]
        public TerraformStage startTerraformStage;
        [Tooltip("Change will stop after TerraformStage stopvalue")]
        public TerraformStage stopTerraformStage;

        /// <summary>
        /// Last value applied, set by the base SetEvolutionnerLerpValue.
        /// </summary>
        protected float previousLerpValue;
        protected bool isFirstCheck;

        public void InitEvolutionner()
        {
            isFirstCheck = true;
        }

        protected bool IsLerpValueTheSameAsBefore(float lerpValue)
        {
            if(isFirstCheck)
            {
                isFirstCheck = false;
                // The first check after InitEvolutionner always reports a change, even if
                // previousLerpValue happens to match.
                return false;
            }

            return previousLerpValue == lerpValue;
        }

        public virtual void SetEvolutionnerLerpValue(float lerpValue)
        {
            previousLerpValue = lerpValue;
        }

        public virtual void SetOriginalValues()
        {
        }

        public virtual void ResetToOriginalValues()
        {
        }

        public TerraformStage GetStartTerraStage()
        {
            return startTerraformStage;
        }

        public TerraformStage GetStopTerraStage()
        {
            return stopTerraformStage;
        }
    }
}
