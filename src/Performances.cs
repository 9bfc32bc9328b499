using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Scales costly values with the quality level: unchanged at the highest level, the full
    /// percentage at the lowest (a negative percentage makes the value larger, e.g. a longer interval).
    /// </summary>
    public static class Performances
    {
        private const int HighestQualityLevel = 5;

        public static float ReduceFloatAccordingToLevel(float value, int percentage)
        {
            float levelsBelowHighest = Mathf.Clamp(HighestQualityLevel - QualitySettings.GetQualityLevel(), 0, HighestQualityLevel);
            return value * (1 - percentage / 100f * levelsBelowHighest / HighestQualityLevel);
        }
    }
}
