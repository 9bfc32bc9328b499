/*
 * Takes evolution assets from AddTerraformationEvolutionners, initialises each one and snapshots
 * its original values. Every 30 s it then turns each asset's world unit value into a 0..1 progress
 * and passes it on. On destroy, every asset is reset to its snapshot before the base
 * NetworkBehaviour cleanup runs.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class TerraformationEvolutionnersHandler : NetworkBehaviour
    {

        private float _evolveCheckEvery = 30f;

		private List<TerraformationEvolutionnerData> _allEvolutionners;
		private WorldUnitsHandler _worldUnitsHandler;

        public void AddTerraformationEvolutionners(List<TerraformationEvolutionnerData> evolutionners)
        {
            // The caller's list is kept as given. Each call to this method starts another compute
            // coroutine.
            _allEvolutionners = evolutionners;
            _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            foreach(TerraformationEvolutionnerData evolutionner in _allEvolutionners)
            {
                evolutionner.InitEvolutionner();
                // Snapshots are taken before the first compute, so the reset returns to the
                // pre-evolution values.
                evolutionner.SetOriginalValues();
            }

            StartCoroutine(ComputeEvolutionners(_evolveCheckEvery));
        }

        private IEnumerator ComputeEvolutionners(float timeRepeat)
        {
            while (true)
            {
                foreach (TerraformationEvolutionnerData evolutionner in _allEvolutionners)
                {
                    var worldUnitType = evolutionner.GetStartTerraStage().GetWorldUnitType();
                    // Both ends use GetStageStartValue, and the unit type comes only from the
                    // start stage. For example, start 100, stop 500 and a unit value of 300 give
                    // 0.5, and the result is clamped to 0..1.
                    var lerpValue = Mathf.InverseLerp(
                        evolutionner.GetStartTerraStage().GetStageStartValue(),
                        evolutionner.GetStopTerraStage().GetStageStartValue(),
                        _worldUnitsHandler.GetUnit(worldUnitType).GetValue());


                    evolutionner.SetEvolutionnerLerpValue(lerpValue);
                }
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        public override void OnDestroy()
        {
            // Null when AddTerraformationEvolutionners was never called.
            if (_allEvolutionners == null)
                return;

            foreach (TerraformationEvolutionnerData evolutionner in _allEvolutionners)
            {
                evolutionner.ResetToOriginalValues();
            }

            base.OnDestroy();
        }
    }
}
