/*
 * A genetic trait asset holding its type, its value, the group it is extracted from and a rarity
 * weight used by GeneticTraitHandler's random pick.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class GeneticTraitData : ScriptableObject
    {
        public DataConfig.GeneticTraitType geneticTraitType;
        public int geneticTraitValue;
        public GroupData extractedFromGroup;
        /// <summary>
        /// Must not be zero, because the random pick divides 1 by this value.
        /// </summary>
        [Tooltip("The higher, the less often the trait is picked at random")]
        public int rarity = 1;

        /// <summary>
        /// A plain form of the trait with its type stored as an int, which GeneticTraitHandler
        /// casts back to the enum.
        /// </summary>
        public struct SerializedData
        {
            public int geneticTraitType;
            public int geneticTraitValue;
        }

        public GroupData GetExtractedFromGroup()
        {
            return extractedFromGroup;
        }

        public DataConfig.GeneticTraitType GetGeneticTraitType()
        {
            return geneticTraitType;
        }

        public SerializedData AsSerializedData()
        {
            return new SerializedData { geneticTraitType = (int)geneticTraitType, geneticTraitValue = geneticTraitValue };
        }
    }
}
