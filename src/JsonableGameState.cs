/*
 * Holds game settings as an editor asset and is also saved as the gameState section. JsonUtility
 * writes and reads its public fields. The dying consequence is stored as a text label and parsed
 * into a non-serialized enum. After loading, ConvertOldFormatToNew and then ConvertStringsToEnum
 * must run before GetDyingConsequences reflects the save.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Lets the settings asset be created from the editor's Create menu.
    /// </summary>
    [CreateAssetMenu(fileName = "GameSettings", menuName = "SpaceCraft/GameSettings", order = 0)]
    public class JsonableGameState : ScriptableObject
    {
        public string saveDisplayName;
        /// <summary>
        /// Filled from the planet by JSONExport.CreateNewSaveFile.
        /// </summary>
        public string planetId;
        public string gameStartLocation;
        public int worldSeed;
        public DataConfig.GameSettingMode gameMode;
        /// <summary>
        /// Holds the name of a GameSettingDyingConsequences value as text.
        /// </summary>
        public string dyingConsequencesLabel;
        public bool freeCraft;
        public bool everythingUnlocked;
        public bool randomizeMineables;
        public bool unlockedOreExtractors;
        public bool unlockedDrones;
        public bool unlockedAutocrafter;
        public bool unlockedTeleporters;
        public bool unlockedSpaceTrading;
        /// <summary>
        /// These default to 1, and a save that lacks a field keeps that 1 when loaded with
        /// FromJsonOverwrite, which leaves absent fields untouched.
        /// </summary>
        public float modifierGaugeDrain = 1f;
        public float modifierPowerConsumption = 1f;
        public float modifierTerraformationPace = 1f;
        public float modifierMultiplayerTerraformation = 1f;

        /// <summary>
        /// Never written to the save. It keeps the DropSomeItems initial value until
        /// ConvertStringsToEnum sets it.
        /// </summary>
        [NonSerialized]
        private DataConfig.GameSettingDyingConsequences _dyingConsequences = DataConfig.GameSettingDyingConsequences.DropSomeItems;

        public void ConvertOldFormatToNew()
        {
            // Saves made before the dying setting existed only had a mode: hardcore meant losing the save.
            if (string.IsNullOrEmpty(dyingConsequencesLabel))
            {
                // An empty label gets its value from the mode: Hardcore gives DeleteSaveFile and
                // any other mode gives DropSomeItems.
                dyingConsequencesLabel = (gameMode == DataConfig.GameSettingMode.Hardcore ? DataConfig.GameSettingDyingConsequences.DeleteSaveFile : DataConfig.GameSettingDyingConsequences.DropSomeItems).ToString();
            }
        }

        public void ConvertStringsToEnum()
        {
            // Enum.TryParse matches case-sensitively, and on failure it sets the field to the
            // enum's default value, replacing the DropSomeItems initial value.
            Enum.TryParse(dyingConsequencesLabel, out _dyingConsequences);
        }

        public DataConfig.GameSettingMode GetGameMode() => gameMode;
        public DataConfig.GameSettingDyingConsequences GetDyingConsequences() => _dyingConsequences;
        /// <summary>
        /// The int Random.Range excludes its upper bound, so the seed falls between 0 and
        /// int.MaxValue - 1.
        /// </summary>
        public void RandomizeWorldSeed() => worldSeed = UnityEngine.Random.Range(0, int.MaxValue);
        public int GetWorldSeed() => worldSeed;
        public bool GetFreeCraft() => freeCraft;
        public void SetFreeCraft(bool value) => freeCraft = value;
        public bool GetEverythingUnlocked() => everythingUnlocked;
        public void SetEverythingUnlocked(bool value) => everythingUnlocked = value;
        public bool GetRandomizeMineables() => randomizeMineables;
        public bool GetUnlockedOreExtractors() => unlockedOreExtractors;
        public bool GetUnlockedDrones() => unlockedDrones;
        public bool GetUnlockedAutocrafters() => unlockedAutocrafter;
        public bool GetUnlockedTeleporters() => unlockedTeleporters;
        public bool GetUnlockedSpaceTrading() => unlockedSpaceTrading;
        public float GetModifierGaugeDrain() => modifierGaugeDrain;
        public void SetGaugeDrain(float value) => modifierGaugeDrain = value;
        public float GetPowerConsumptionModifier() => modifierPowerConsumption;
        public float GetTerraformationPaceModifier() => modifierTerraformationPace;
        public float GetMultiplayerTerraformationModifier() => modifierMultiplayerTerraformation;
    }
}
