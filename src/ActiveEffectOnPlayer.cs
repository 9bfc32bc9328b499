namespace SpaceCraft
{
    /// <summary>
    /// An effect running on the player and the seconds it has left.
    /// </summary>
    public class ActiveEffectOnPlayer
    {
        private readonly EffectOnPlayer _activeEffect;
        private int _durationLeft;

        public ActiveEffectOnPlayer(EffectOnPlayer activeEffect)
        {
            _activeEffect = activeEffect;
            _durationLeft = activeEffect.GetEffectDuration();
        }

        public EffectOnPlayer GetActiveEffect()
        {
            return _activeEffect;
        }

        public int GetDurationLeft()
        {
            return _durationLeft;
        }

        public void SetDurationLeft(int durationLeft)
        {
            _durationLeft = durationLeft;
        }
    }
}
