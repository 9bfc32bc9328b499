using System;
using System.Collections.Generic;

namespace SpaceCraft
{
    /// <summary>
    /// What a container found in the world holds once the world reaches the stage (from the start when none).
    /// </summary>
    [Serializable]
    public class InventoryLootStage
    {
        public TerraformStage terraformStage;
        public List<GroupDataItem> lootableGroups = new List<GroupDataItem>();
        public int minItems;
        public int maxItems;
    }
}
