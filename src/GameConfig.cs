/*
 * Static settings shared across the game: build flags, the main scene name, save, network and
 * service constants, the translated languages, Unity layer names and prefixes for localization
 * keys. The fields are static but not readonly, so any code can change them while the game runs.
 */
using System.Collections.Generic;

namespace SpaceCraft
{
    public static class GameConfig
    {
        public static bool IsTrailerBuild = false;
        public static bool IsPrologue = false;

        public static string mainSceneName = "OpenWorld";
        public static string saveHiddenIdentifier = "HiddenAutoSave";
        public static string CorruptedFileUrl = "https://www.example.com/ExampleStudio/help/corrupted-save";
        /// <summary>
        /// A ushort, so the port always lies between 0 and 65535.
        /// </summary>
        public static ushort defaultMultiplayerPort = 7777;
        public static int proceduralGeneratorsVersion = 3;
        public static float timeBeforeLockInInventory = 10f;
        public static string newsletterUrl = "http://127.0.0.1:4000/subscribe?mail=";
        public static string metricsUrl = "http://127.0.0.1:4001/metrics/";

        /// <summary>
        /// The names are lowercase, and List.Contains on this list is case-sensitive.
        /// </summary>
        public static List<string> TranslatedLangages = new List<string> { "english", "french" };

        public static string layerDeconstructionName = "Deconstruction";
        public static string layerSectorName = "Sector";
        public static string layerIgnoreRaycast = "Ignore Raycast";
        public static string layerPanelName = "Panel";
        public static string layerWaterName = "Water";
        public static string layerExplositionName = "Explosion";
        /// <summary>
        /// Both arrays repeat layer names as literals rather than using the fields above, so
        /// renaming a layer means editing the arrays too. The second array is the first with Water
        /// added.
        /// </summary>
        public static string[] commonIgnoredLayers = { "Ignore Raycast", "UI", "Sector", "Deconstruction" };
        public static string[] commonIgnoredAndWater = { "Ignore Raycast", "UI", "Sector", "Deconstruction", "Water" };

        /// <summary>
        /// Each prefix ends with an underscore.
        /// </summary>
        public static string localizationGroupNameId = "GROUP_NAME_";
        public static string localizationGroupDescriptionId = "GROUP_DESC_";
        public static string localizationGroupCategoryId = "GROUP_CATEGORY_";
        public static string localizationWorldUnitId = "WORLD_UNIT_";
        public static string localizationMultiplierId = "MULTIPLIER_";
        public static string localizationTerraStageId = "TERRA_STAGE_";
    }
}
