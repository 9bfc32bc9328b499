/*
 * Defines terraform stage assets, each a world unit type with a start value, and a component that
 * periodically places the global Terraformation value within its list of stages. The coroutine
 * waits for world units to be initialized. On each pass it then finds the current stage, which has
 * the highest start value at or below the value, and the next stage, which has the lowest start
 * value above it. It also works out the percentage progress between the two, which the getters
 * expose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "TerraformStage", menuName = "Planet Crafter/TerraformStage", order = 0)]
    public class TerraformStage : ScriptableObject
    {
        [SerializeField] private string id;
        [SerializeField] private WorldUnitType unitType;
        [SerializeField] private float startValue;
        [SerializeField] private Sprite icon;

        public string GetTerraId()
        {
            return id;
        }

        public float GetStageStartValue()
        {
            return startValue;
        }

        public Sprite GetStageImage()
        {
            return icon;
        }

        public WorldUnitType GetWorldUnitType()
        {
            return unitType;
        }
    }

    public class TerraformStagesHandler : MonoBehaviour
    {
        public float updateInterval;

        public List<TerraformStage> allGlobalTerraStage;

        private WorldUnitsHandler worldUnitsHandler;

        private TerraformStage currentGlobalStage;
        private TerraformStage nextGlobalStage;
        private float nextStageCompletion;

        void Start()
        {

            // Intervals of 0.1 s or less are raised to 0.1 s, so 0 or 0.05 becomes 0.1.
            if (updateInterval <= 0.1f)
            {
                updateInterval = 0.1f;
            }

            StartCoroutine(ComputeGlobalStages(updateInterval));
        }

        private IEnumerator ComputeGlobalStages(float timeRepeat)

            {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                // The handler is looked up on every pass until found, so this component can start
                // before the handler exists.
                if(worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    SetCurrentAndNextGlobalStages();
                }

                yield return wait;
            }
        }

        private void SetCurrentAndNextGlobalStages()
        {
            var globalUnit = worldUnitsHandler.GetUnit(WorldUnitType.Terraformation);

            if (globalUnit == null)
            {
                return;
            }

            float currentGlobalTerraformation = globalUnit.GetValue();

            float maxValue = 0f;
            float minValue = float.MaxValue;
            // Only the next stage is cleared on each pass; the current stage keeps its earlier
            // value if no start value is at or below the current value.
            nextGlobalStage = null;
            foreach (TerraformStage terraformStage in allGlobalTerraStage)
            {
                // When start values are equal, the later stage in the list becomes current because
                // of the >= test, while the earlier one stays next because of the strict < test.
                if (currentGlobalTerraformation >= terraformStage.GetStageStartValue() && terraformStage.GetStageStartValue() >= maxValue)
                {
                    currentGlobalStage = terraformStage;
                    maxValue = terraformStage.GetStageStartValue();
                }
                if (currentGlobalTerraformation < terraformStage.GetStageStartValue() && terraformStage.GetStageStartValue() < minValue)
                {
                    nextGlobalStage = terraformStage;
                    minValue = terraformStage.GetStageStartValue();
                }
            }

            if (nextGlobalStage == null)
            {
                // Past the last stage nextGlobalStage is null, and the completion keeps its
                // previous value.
                return;
            }

            // Percent progress between stages: a current start of 100, a next start of 300 and a
            // value of 150 give (150 - 100) / (300 - 100) * 100 = 25.
            nextStageCompletion = (currentGlobalTerraformation - currentGlobalStage.GetStageStartValue()) / (nextGlobalStage.GetStageStartValue() - currentGlobalStage.GetStageStartValue()) * 100;
        }

        public TerraformStage GetCurrentGlobalStage()
        {
            return currentGlobalStage;
        }

        public TerraformStage GetNextGlobalStage()
        {
            return nextGlobalStage;
        }

        public float GetNextGlobalStageCompletion()
        {
            return nextStageCompletion;
        }

        public List<TerraformStage> GetAllTerraGlobalStages()
        {
            return allGlobalTerraStage;
        }
    }
}
