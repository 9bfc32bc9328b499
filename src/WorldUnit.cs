/*
 * Holds one world unit's running total and per-second rate, and turns a value into display text
 * with a thousands prefix and, on request, the unit's label.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUnit
    {
        private DataConfig.WorldUnitType _unitType;
        private float _currentTotalValue;
        private float _currentValuePerSec;

        public WorldUnit(DataConfig.WorldUnitType unitType)
        {
            _unitType = unitType;
        }

        public float GetValue() => _currentTotalValue;
        public void SetCurrentTotalValue(float value) => _currentTotalValue = value;
        public void SetCurrentValuePerSec(float valuePerSec) => _currentValuePerSec = valuePerSec;
        public void ResetValuesPerSec() => _currentValuePerSec = 0;
        public string GetValueString() => GetDisplayStringForValue(_currentTotalValue, true, 2);

        /// <summary>
        /// The value scaled by thousands (k, M, G, T, P) with the given decimals, and the unit's label when asked: 1250 heat → "1.25 kpK".
        /// </summary>
        public string GetDisplayStringForValue(float value, bool withUnitLabel = false, int decimals = 2)
        {
            string[] prefixes = { "", "k", "M", "G", "T", "P" };
            int prefix = 0;
            // Divides by 1000 while the magnitude is at least 1000 and stops at P, so 2.5e18 gives
            // "2500.00P" instead of indexing past the array; negative values scale by their
            // absolute value.
            while (Mathf.Abs(value) >= 1000f && prefix < prefixes.Length - 1)
            {
                value /= 1000f;
                prefix++;
            }
            // Without the label the prefix follows the digits directly, as 1250 → "1.25k"; the
            // invariant culture always writes a point as the decimal separator.
            return value.ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture) + (withUnitLabel ? " " + prefixes[prefix] + GetUnitLabel() : prefixes[prefix]);
        }

        private string GetUnitLabel()
        {
            switch (_unitType)
            {
                case DataConfig.WorldUnitType.Oxygen: return "ppq";
                case DataConfig.WorldUnitType.Heat: return "pK";
                case DataConfig.WorldUnitType.Pressure: return "nPa";
                case DataConfig.WorldUnitType.Energy: return "kW";
                case DataConfig.WorldUnitType.Terraformation: return "Ti";
                // Types not listed, including plants, insects, animals and biomass, fall back to
                // "g".
                default: return "g";
            }
        }
    }
}
