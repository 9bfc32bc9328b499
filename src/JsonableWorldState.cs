/*
 * Save form of the world's progress: unit levels, token counts, the trading flag, unlocked groups
 * as one string and a seed. JSONExport.CreateNewSaveFile writes it empty for a new save.
 */
using System;

namespace SpaceCraft
{
    [Serializable]
    public class JsonableWorldState
    {
        public float unitOxygenLevel;
        public float unitHeatLevel;
        public float unitPressureLevel;
        public float unitPlantsLevel;
        public float unitInsectsLevel;
        public float unitAnimalsLevel;
        public int terraTokens;
        public int allTimeTerraTokens;
        public bool tradingActivated;
        public string unlockedGroups;
        public int openedWorldInstanceSeed;
    }
}
