/*
 * Data asset for buildable groups: category, fixed rotation, a link to the next tier, and one
 * generation rate per world unit type, which GroupConstructible copies when built.
 */
namespace SpaceCraft
{
    public class GroupDataConstructible : GroupData
    {
        public DataConfig.GroupCategory groupCategory;
        public bool rotationFixed;
        public GroupDataConstructible nextTierGroup;
        public float unitGenerationOxygen;
        public float unitGenerationHeat;
        public float unitGenerationPressure;
        public float unitGenerationPlants;
        public float unitGenerationInsects;
        public float unitGenerationAnimals;
        public float unitGenerationEnergy;
    }
}
