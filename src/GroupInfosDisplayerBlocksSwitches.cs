/*
 * Flags telling GroupInfosDisplayer which blocks to fill; every flag starts off except the
 * category icon.
 */
namespace SpaceCraft
{
    public class GroupInfosDisplayerBlocksSwitches
    {
        public bool showDescription;
        public bool showRecipe;
        public bool showUnits;
        public bool showMultipliers;
        public bool showInfos;
        public bool showIngredientsFromEquipment;
        public bool showGeneticTraitForGroup;
        public bool showCategoryIcon = true;
    }
}
