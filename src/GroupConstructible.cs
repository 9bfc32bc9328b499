/*
 * Wraps a constructible group's data asset and copies its seven generation rates into a dictionary
 * when it is built. Those rates can then be scaled at run time without changing the asset.
 * Next-tier lookups go through GroupsHandler by id, so GroupsHandler.SetAllGroups must already
 * have registered the target group.
 */
using System.Collections.Generic;

namespace SpaceCraft
{
    public class GroupConstructible : Group
    {
        private GroupDataConstructible _groupDataConstructible;
        /// <summary>
        /// Generation rate for each world unit type. It starts as copies of the asset's fields, and
        /// only AddMultiplierToGroupUnitGeneration changes it.
        /// </summary>
        private Dictionary<DataConfig.WorldUnitType, float> _unitsGeneration;

        public GroupConstructible(GroupDataConstructible groupDataConstructible) : base(groupDataConstructible)
        {
            _groupDataConstructible = groupDataConstructible;
            _unitsGeneration = new Dictionary<DataConfig.WorldUnitType, float>
            {
                { DataConfig.WorldUnitType.Oxygen, groupDataConstructible.unitGenerationOxygen },
                { DataConfig.WorldUnitType.Heat, groupDataConstructible.unitGenerationHeat },
                { DataConfig.WorldUnitType.Pressure, groupDataConstructible.unitGenerationPressure },
                { DataConfig.WorldUnitType.Plants, groupDataConstructible.unitGenerationPlants },
                { DataConfig.WorldUnitType.Insects, groupDataConstructible.unitGenerationInsects },
                { DataConfig.WorldUnitType.Animals, groupDataConstructible.unitGenerationAnimals },
                { DataConfig.WorldUnitType.Energy, groupDataConstructible.unitGenerationEnergy },
            };
        }

        public DataConfig.GroupCategory GetGroupCategory() => _groupDataConstructible.groupCategory;
        public bool GetRotationFixed() => _groupDataConstructible.rotationFixed;

        public GroupConstructible GetNextTierGroup()
        {
            // Turns the asset's reference into the registered runtime group by its id. The result
            // is null if that id is not registered, and the cast throws if the id maps to a group
            // that is not a GroupConstructible.
            return _groupDataConstructible.nextTierGroup == null ? null : (GroupConstructible)GroupsHandler.GetGroupViaId(_groupDataConstructible.nextTierGroup.id);
        }

        public float GetGroupUnitGeneration(DataConfig.WorldUnitType worldUnitType)
        {
            // A type missing from the dictionary reads as 0; the constructor fills only the seven
            // types it lists.
            return _unitsGeneration.TryGetValue(worldUnitType, out float generation) ? generation : 0;
        }

        public void AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType worldUnitType, float multiplier)
        {
            // Multipliers compound: a rate of 2 with 1.5 becomes 3, and a second call with 1.5
            // makes it 4.5. A type not yet in the dictionary is stored as 0.
            _unitsGeneration[worldUnitType] = GetGroupUnitGeneration(worldUnitType) * multiplier;
        }
    }
}
