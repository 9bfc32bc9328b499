using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A timed effect on the player: its kind, its duration in seconds and its HUD icon.
    /// </summary>
    public class EffectOnPlayer : ScriptableObject
    {
        public DataConfig.EffectOnPlayerType effectType;
        public int effectDuration;
        public Sprite effectIcon;

        public DataConfig.EffectOnPlayerType GetEffectType()
        {
            return effectType;
        }

        public int GetEffectDuration()
        {
            return effectDuration;
        }

        public Sprite GetEffectIcon()
        {
            return effectIcon;
        }
    }
}
