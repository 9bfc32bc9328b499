using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Shows debug-style terraforming data when opened. It lists each water volume with the
    /// localized names of its start and end terraform stages. It also lists each configured stage's
    /// id with the unit values it requires. Lines are separated by the &lt;br&gt; rich-text tag.
    /// </summary>
    public class UiWindowBalancing : UiWindow
    {
        public TextMeshProUGUI waterInfos;
        public TextMeshProUGUI terraStageMoreInfos;
        public List<TerraformStage> terraStagesToList;

        public override DataConfig.UiType GetUiIdentifier()
        {
            // The identifier is assigned on every call rather than stored once.
            _uiIdentifier = DataConfig.UiType.Balancing;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            // Text is filled before base.OnOpen marks the window open.
            DisplayInfos();
            base.OnOpen();
        }

        private void DisplayInfos()
        {
            var allWaterVolumes = Managers.GetManager<WaterHandler>().GetAllWaterVolumes();
            waterInfos.text = "";
            foreach (var water in allWaterVolumes)
            {
                waterInfos.text += water.name;
                // Every water volume returned must carry a WorldUnitPositioning component.
                waterInfos.text += " : " + Readable.GetTerraformStageName(water.GetComponent<WorldUnitPositioning>().GetStartTerraStage());
                waterInfos.text += " > " + Readable.GetTerraformStageName(water.GetComponent<WorldUnitPositioning>().GetEndTerraStage());
                waterInfos.text += "<br>";
            }

            terraStageMoreInfos.text = "";
            foreach (var terraSTage in terraStagesToList)
            {
                // Empty slots in the inspector list are skipped.
                if (terraSTage == null)
                {
                    continue;
                }
                terraStageMoreInfos.text += terraSTage.GetTerraId() + " : ";
                terraStageMoreInfos.text += Managers.GetManager<WorldUnitsHandler>().GetDisplayStringUnitForTerraStage(terraSTage);
                terraStageMoreInfos.text += "<br>";
            }
        }
    }
}
