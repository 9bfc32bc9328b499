namespace SpaceCraft
{
    /// <summary>
    /// A group is unlocked once its world unit reaches the unlocking value; a group with no unit is unlocked from the start.
    /// </summary>
    public class UnlockingInfos
    {
        private DataConfig.WorldUnitType _worldUnit;
        private float _unlockingValue;

        public UnlockingInfos(DataConfig.WorldUnitType worldUnit, float unlockingValue)
        {
            _worldUnit = worldUnit;
            _unlockingValue = unlockingValue;
        }

        public bool GetIsUnlocked()
        {
            if (_worldUnit == DataConfig.WorldUnitType.Null)
            {
                return true;
            }
            WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            return worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() && worldUnitsHandler.GetUnit(_worldUnit).GetValue() >= _unlockingValue;
        }
    }
}
