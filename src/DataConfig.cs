/*
 * Enums shared across the game. Most start with Null, which is value zero and so the default of an
 * unassigned field. GameSettingMode, GameSettingDyingConsequences and GeneticTraitType have no
 * Null and default to their first member.
 */
namespace SpaceCraft
{
    /// <summary>
    /// The game's shared enums.
    /// </summary>
    public static class DataConfig
    {
        public enum UiType { Null, Craft, Construction, Container, ColorPicker, GroupSelector, Blueprints, Chat, DNAExtractor, DNASynthetizer, DeparturePlatform, Balancing, Messages }

        /// <summary>
        /// ActionnableShowInfos walks every member of this enum, so a new unit type is picked up
        /// there without any other change.
        /// </summary>
        public enum WorldUnitType { Null, Oxygen, Heat, Pressure, Plants, Insects, Animals, Biomass, Energy, Terraformation }

        public enum MultiToolState { Null, Build, Deconstruct }

        public enum GameSettingMode { Standard, Chill, Hardcore, Custom }

        public enum GameSettingDyingConsequences { None, DropSomeItems, DropAllItems, DeleteSaveFile }

        public enum GeneticTraitType { Species, ColorA, ColorB }

        public enum CraftableIn { Null, CraftStationT1, CraftDroneT1, CraftRocket }

        public enum GroupCategory { Null, BaseBuilding, Machines }

        public enum BuildPanelType { Null, Wall, Floor }

        public enum BuildPanelSubType { Null, WallNull, WallPlain, WallWindow, WallDoor }

        public enum EffectOnPlayerType { Null }

        public enum HomemadeTag { Null, ConstructibleCollisionDetector, IgnoreCollisionForConstraintNotColling, IsInsideLivable, IsTouchingWater, IsUnderTerrain, IsUnderWater, NoFlyZone, ResetLastBreathingPosition, ShouldNotRainHere, StopCameraShaking }

        public enum OreVeinIdentifer { Null, Common, Rare }

        public enum SnapsIdentifier { Null, Foundation }

        /// <summary>
        /// ActionOpenable passes one of these to choose the setting row shown in its container
        /// window.
        /// </summary>
        public enum UiSettingType { Null, OnOff }

        public enum UiInformationsType { Null, DropOnFloor, InInventory, Tutorial }
    }
}
