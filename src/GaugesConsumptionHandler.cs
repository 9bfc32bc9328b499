
/*
 * Gives per-second change rates for the oxygen, health and thirst gauges, each a fixed negative
 * base rate scaled by the current settings' gauge drain modifier.
 */
namespace SpaceCraft
{
    public static class GaugesConsumptionHandler
    {
        /// <summary>
        /// Negative values drain the gauge. Example: a drain modifier of 2 makes oxygen -1.9 × 2 =
        /// -3.8 per second; a modifier of 0 stops all three drains.
        /// </summary>
        static float baseHealthChangeValuePerSec = -0.06f;
        static float baseThirstChangeValuePerSec = -0.13f;
        static float baseOxygenChangeValuePerSec = -1.9f;

        public static float GetOxygenConsumptionRate()
        {
            return baseOxygenChangeValuePerSec * 
                   Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetModifierGaugeDrain();
        }
        
        public static float GetHealthConsumptionRate()
        {
            return baseHealthChangeValuePerSec * 
                   Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetModifierGaugeDrain();
        }
        
        public static float GetThirstConsumptionRate()
        {
            return baseThirstChangeValuePerSec * 
                   Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetModifierGaugeDrain();
        }
    }
}
