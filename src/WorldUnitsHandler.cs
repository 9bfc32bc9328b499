/*
 * Keeps one WorldUnit per unit type, loads six stored levels from a JsonableWorldState and writes
 * them back, and on the server adds generation to them every updateInterval seconds.
 * CreateAndSetUnits must run before units are read: GetUnit and the tick depend on the dictionary
 * it builds, and the coroutine skips ticks until it exists. Each tick sums per-type generation
 * over placed world objects, scales the six growing units by the game settings factor and adds
 * rate times interval, sets energy to the net rate, then rebuilds biomass and terraformation from
 * the new totals.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The world units: each second the server adds what the placed constructibles generate. Biomass is plants,
    /// insects and animals; terraformation is oxygen, heat, pressure and biomass; energy is what the
    /// constructibles make less what they use.
    /// </summary>
    public class WorldUnitsHandler : MonoBehaviour
    {
        /// <summary>
        /// Read once in Start, so later changes do not alter the tick; the same value is also the
        /// number of seconds each tick adds.
        /// </summary>
        public float updateInterval = 1f;

        /// <summary>
        /// The six units that accumulate over time and are stored in the world state; energy,
        /// biomass and terraformation are derived instead.
        /// </summary>
        private static readonly DataConfig.WorldUnitType[] GrowingUnits =
        {
            DataConfig.WorldUnitType.Oxygen, DataConfig.WorldUnitType.Heat, DataConfig.WorldUnitType.Pressure,
            DataConfig.WorldUnitType.Plants, DataConfig.WorldUnitType.Insects, DataConfig.WorldUnitType.Animals
        };

        /// <summary>
        /// Null until CreateAndSetUnits runs, so GetUnit and GetAllWorldUnits throw before then.
        /// </summary>
        private Dictionary<DataConfig.WorldUnitType, WorldUnit> _units;

        private void Start()
        {
            StartCoroutine(GrowUnits(updateInterval));
        }

        public void CreateAndSetUnits(JsonableWorldState worldState)
        {
            // A fresh dictionary discards earlier values, so calling this again reloads everything
            // from the given state.
            _units = new Dictionary<DataConfig.WorldUnitType, WorldUnit>();
            foreach (DataConfig.WorldUnitType unitType in System.Enum.GetValues(typeof(DataConfig.WorldUnitType)))
            {
                _units[unitType] = new WorldUnit(unitType);
            }
            _units[DataConfig.WorldUnitType.Oxygen].SetCurrentTotalValue(worldState.unitOxygenLevel);
            _units[DataConfig.WorldUnitType.Heat].SetCurrentTotalValue(worldState.unitHeatLevel);
            _units[DataConfig.WorldUnitType.Pressure].SetCurrentTotalValue(worldState.unitPressureLevel);
            _units[DataConfig.WorldUnitType.Plants].SetCurrentTotalValue(worldState.unitPlantsLevel);
            _units[DataConfig.WorldUnitType.Insects].SetCurrentTotalValue(worldState.unitInsectsLevel);
            _units[DataConfig.WorldUnitType.Animals].SetCurrentTotalValue(worldState.unitAnimalsLevel);
            // Sums right away so biomass and terraformation are correct before the first tick.
            ComputeSumUnits();
        }

        /// <summary>
        /// Energy, biomass and terraformation are not written; they are rebuilt on load and on each
        /// tick.
        /// </summary>
        public void SetUnitsInWorldState(JsonableWorldState worldState)
        {
            worldState.unitOxygenLevel = GetUnit(DataConfig.WorldUnitType.Oxygen).GetValue();
            worldState.unitHeatLevel = GetUnit(DataConfig.WorldUnitType.Heat).GetValue();
            worldState.unitPressureLevel = GetUnit(DataConfig.WorldUnitType.Pressure).GetValue();
            worldState.unitPlantsLevel = GetUnit(DataConfig.WorldUnitType.Plants).GetValue();
            worldState.unitInsectsLevel = GetUnit(DataConfig.WorldUnitType.Insects).GetValue();
            worldState.unitAnimalsLevel = GetUnit(DataConfig.WorldUnitType.Animals).GetValue();
        }

        public bool AreUnitsInited() => _units != null;
        public WorldUnit GetUnit(DataConfig.WorldUnitType unitType) => _units[unitType];
        public IEnumerable<WorldUnit> GetAllWorldUnits() => _units.Values;

        /// <summary>
        /// True when the start stage's unit has reached its start value (or there is no start
        /// stage) and the stop stage's unit has not reached its own; the two stages may track
        /// different units. Example: start at 1000 on one unit and stop at 5000 on another; values
        /// 1200 and 4000 give true, while 1200 and 5000 give false.
        /// </summary>
        public bool IsWorldValuesAreBetweenStages(TerraformStage startStage, TerraformStage stopStage = null)
        {
            bool started = startStage == null || GetUnit(startStage.GetWorldUnitType()).GetValue() >= startStage.GetStageStartValue();
            bool stopped = stopStage != null && GetUnit(stopStage.GetWorldUnitType()).GetValue() >= stopStage.GetStageStartValue();
            return started && !stopped;
        }

        public string GetDisplayStringUnitForTerraStage(TerraformStage terraformStage)
        {
            // Uses zero decimals, so a stage starting at 1250000 on heat shows as "1 MpK".
            return GetUnit(terraformStage.GetWorldUnitType()).GetDisplayStringForValue(terraformStage.GetStageStartValue(), true, 0);
        }

        private IEnumerator GrowUnits(float timeRepeat)
        {
            // One WaitForSeconds object is reused for every tick.
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                // Waiting first means the first tick comes one interval after Start.
                yield return wait;
                // Clients, and a handler whose units are not loaded yet, skip the tick but keep
                // looping, so growth starts once all conditions hold.
                if (AreUnitsInited() && WorldObjectsHandler.Instance != null && NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
                {
                    ComputeUnitsGeneration(timeRepeat);
                }
            }
        }

        private void ComputeUnitsGeneration(float seconds)
        {
            GameSettingsHandler gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
            // Energy is summed alongside the growing units, but it is neither scaled nor
            // accumulated over time.
            Dictionary<DataConfig.WorldUnitType, float> perSec = new Dictionary<DataConfig.WorldUnitType, float>();
            foreach (DataConfig.WorldUnitType unitType in GrowingUnits)
            {
                perSec[unitType] = 0;
            }
            perSec[DataConfig.WorldUnitType.Energy] = 0;
            foreach (WorldObject worldObject in WorldObjectsHandler.Instance.GetConstructedWorldObjects())
            {
                // Constructed objects that are not placed add nothing.
                if (!worldObject.GetIsPlaced())
                {
                    continue;
                }
                // Loops over a copy of the keys so the writes below never touch the collection
                // being enumerated.
                foreach (DataConfig.WorldUnitType unitType in new List<DataConfig.WorldUnitType>(perSec.Keys))
                {
                    perSec[unitType] += worldObject.GetUnitGeneration(unitType);
                }
            }
            foreach (DataConfig.WorldUnitType unitType in GrowingUnits)
            {
                // Example: generation of 2 per second with a factor of 1.5 and a 1 s interval
                // stores 3 as the rate and adds 3 to the total.
                float valuePerSec = perSec[unitType] * gameSettingsHandler.GetComputedTerraformationMultiplayerFactor(unitType);
                _units[unitType].SetCurrentValuePerSec(valuePerSec);
                _units[unitType].SetCurrentTotalValue(_units[unitType].GetValue() + valuePerSec * seconds);
            }
            _units[DataConfig.WorldUnitType.Energy].SetCurrentValuePerSec(perSec[DataConfig.WorldUnitType.Energy]);
            // The total is set to the net rate, not accumulated: object generations of 50 and -80
            // make it read -30 on every tick, whatever earlier ticks gave.
            _units[DataConfig.WorldUnitType.Energy].SetCurrentTotalValue(perSec[DataConfig.WorldUnitType.Energy]);
            // Runs after the six totals are updated, so the sums use this tick's values.
            ComputeSumUnits();
        }

        private void ComputeSumUnits()
        {
            float biomass = GetUnit(DataConfig.WorldUnitType.Plants).GetValue() + GetUnit(DataConfig.WorldUnitType.Insects).GetValue() + GetUnit(DataConfig.WorldUnitType.Animals).GetValue();
            _units[DataConfig.WorldUnitType.Biomass].SetCurrentTotalValue(biomass);
            _units[DataConfig.WorldUnitType.Terraformation].SetCurrentTotalValue(GetUnit(DataConfig.WorldUnitType.Oxygen).GetValue() + GetUnit(DataConfig.WorldUnitType.Heat).GetValue() + GetUnit(DataConfig.WorldUnitType.Pressure).GetValue() + biomass);
        }
    }
}
