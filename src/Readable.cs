/*
 * Turns game data into display text by joining a key prefix with an id or an enum member's
 * ToString() and looking the result up in Localization. Renaming an enum member or id therefore
 * changes the key that gets looked up. Only GetGroupName has a fallback; every other method
 * returns whatever the lookup gives.
 */
namespace SpaceCraft
{

    public static class Readable
    {

        public static string GetGroupName(Group _group)
        {
            // Falls back to the raw group id when the localized lookup comes back as an empty
            // string.
            var label = Localization.GetLocalizedString(GameConfig.localizationGroupNameId + _group.GetId());
            if (label != "")
            {
                return label;
            }
            return _group.GetId();
        }

        public static string GetGroupDescription(Group _group)
        {
            return Localization.GetLocalizedString(GameConfig.localizationGroupDescriptionId + _group.GetId());
        }

        public static string GetGroupCategory(DataConfig.GroupCategory _groupCategory)
        {
            return Localization.GetLocalizedString(GameConfig.localizationGroupCategoryId + _groupCategory.ToString());
        }

        public static string GetReadableUnitGeneration(DataConfig.WorldUnitType _worldUnitType, float _unitValue)
        {
            // A value of 2.5 yields "<unit label> : 2.5 /s"; float.ToString uses the current
            // culture, so the decimal separator can be a comma.
            return Localization.GetLocalizedString(GameConfig.localizationWorldUnitId + _worldUnitType.ToString()) + " : " + _unitValue.ToString() + " /s";
        }

        public static string GetWorldUnitLabel(DataConfig.WorldUnitType _worldUnitType)
        {
            return Localization.GetLocalizedString(GameConfig.localizationWorldUnitId + _worldUnitType.ToString());
        }

        public static string GetMultiplerLabel(DataConfig.WorldUnitType _worldUnitType)
        {
            return Localization.GetLocalizedString(GameConfig.localizationMultiplierId + _worldUnitType.ToString());
        }

        public static string GetTerraformStageName(TerraformStage _terraStage)
        {
            return Localization.GetLocalizedString(GameConfig.localizationTerraStageId + _terraStage.GetTerraId());
        }

        public static string GetDateString(MessageData _messageData)
        {
            // The sent year is appended after a space, with no localization of its own.
            return Localization.GetLocalizedString("Message_Date") + " " + _messageData.GetYearSent();
        }

        public static string GetModeLabel(DataConfig.GameSettingMode _gameMode)
        {
            return Localization.GetLocalizedString("GameMode_" + _gameMode.ToString());
        }

        public static string GetModeDescription(DataConfig.GameSettingMode _gameMode)
        {
            return Localization.GetLocalizedString("GameMode_Desc_" + _gameMode.ToString());
        }

        public static string GetPlanetLabel(PlanetData planet)
        {
            return Localization.GetLocalizedString("Planet_" + planet.id);
        }

        public static string GetPlanetDescription(PlanetData planet)
        {
            return Localization.GetLocalizedString("Planet_Desc_" + planet.id);
        }

        public static string GetGameSettingsLabel(string _variableNameOfJsonableGameSettings)
        {
            // The key uses the settings field name as given, so the caller's string must match the
            // localization entry exactly.
            return Localization.GetLocalizedString("GameSettings_" + _variableNameOfJsonableGameSettings);
        }

        public static string GetGameSettingsInfos(string _variableNameOfJsonableGameSettings)
        {
            return Localization.GetLocalizedString("GameSettings_Infos_" + _variableNameOfJsonableGameSettings);
        }

        public static string GetGeneticTraitName(DataConfig.GeneticTraitType _geneticTraitType)
        {
            return Localization.GetLocalizedString("GeneticTrait_name_" + _geneticTraitType.ToString());
        }
        public static string GetGeneticTraitDescription(DataConfig.GeneticTraitType _geneticTraitType)
        {
            return Localization.GetLocalizedString("GeneticTrait_desc_" + _geneticTraitType.ToString());
        }
    }
}
