/*
 * Every updateTimer seconds, this builds the "BaseValues" environment layer and hands it to
 * EnvironmentUpdater. First it blends start data toward end data by terraformation progress toward
 * the blue-sky stage. Then it blends that result toward night data by the day/night value.
 * Managers are looked up again on each pass until they are found. Nothing is computed until world
 * units are initialised and the day/night cycle is spawned, and a layer is pushed only when either
 * input has changed since the last push.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unity.Netcode;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class EnvironmentGlobalValues : MonoBehaviour
    {
        [Tooltip("Global environment get update every X seconds")]
        public float updateTimer;
        public TerraformStage blueSkyTerraformStage;

        public EnvironmentVolumeVariables envDataStart;
        public EnvironmentVolumeVariables envDataEnd;
        public EnvironmentVolumeVariables envDataNight;

        public EnvironmentVolumeVariables envDataFinalGlobal;

        /// <summary>
        /// 999 lies outside both input ranges (0 to 1 and 0 to 100), so the first successful pass
        /// always pushes.
        /// </summary>
        private float previousTerraformationIndex  = 999;
        private float previousDayNightLerpValue = 999;

        private EnvironmentUpdater environmentUpdater;
        private EnvironmentDayNightCycle environmentDayNightCycle;
        private WorldUnitsHandler worldUnitsHandler;
        private void Start()
        {
            // This one instance is reused for every push, so the updater's stack keeps pointing at
            // the same object.
            envDataFinalGlobal = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            // The updater sorts its stack ascending by priority and uses index 0 as the base. A
            // priority of -1 puts this layer ahead of any layer with priority 0 or more.
            envDataFinalGlobal.priority = -1;

            environmentUpdater = Managers.GetManager<EnvironmentUpdater>();
            StartCoroutine(UpdateEnvironmentBaseValues());
        }

        private IEnumerator UpdateEnvironmentBaseValues()
        {
            WaitForSeconds wait = new WaitForSeconds(updateTimer);
            while (true)
            {
                if (worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                if (environmentDayNightCycle == null)
                {
                    environmentDayNightCycle = Managers.GetManager<EnvironmentDayNightCycle>();
                }

                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited()
                    && environmentDayNightCycle != null && environmentDayNightCycle.IsSpawned)
                {

                    // InverseLerp clamps the result to 0..1. For example, a stage start value of
                    // 1000 with a unit value of 250 gives 0.25, and anything past the stage gives
                    // 1.
                    var terraformationIndex = Mathf.InverseLerp(0, blueSkyTerraformStage.GetStageStartValue(), worldUnitsHandler.GetUnit(WorldUnitType.Terraformation).GetValue());
                    var dayNightLerpValue = environmentDayNightCycle.GetDayNightLerpValue();

                    //Check if anything has changed from previous check
                    if (terraformationIndex != previousTerraformationIndex || dayNightLerpValue != previousDayNightLerpValue)
                    {
                        EnvironmentVolumeLerper.LerpEnvironmentVariables(envDataFinalGlobal, envDataStart, envDataEnd, terraformationIndex);
                        // Output is used as input here, so night is layered over the terraform
                        // blend. The 0..100 day/night value is scaled, so 50 blends halfway toward
                        // night.
                        EnvironmentVolumeLerper.LerpEnvironmentVariables(envDataFinalGlobal, envDataFinalGlobal, envDataNight, (dayNightLerpValue/100f));

                        envDataFinalGlobal.id = "BaseValues";
                        // The fixed id makes the updater replace this layer's slot instead of
                        // adding a new one on each push.
                        environmentUpdater.SetVolumeData(envDataFinalGlobal);

                        previousTerraformationIndex = terraformationIndex;
                        previousDayNightLerpValue = dayNightLerpValue;
                    }
                }
                yield return wait;
            }

        }
    }
}
