using UnityEngine;

namespace SpaceCraft
{
    public class GeneticTraitData : ScriptableObject
    {
        public DataConfig.GeneticTraitType geneticTraitType;
        public int geneticTraitValue;
        public GroupData extractedFromGroup;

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
