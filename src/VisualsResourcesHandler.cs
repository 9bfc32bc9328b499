using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Shared materials and sprites: construction and ghost materials, genetic trait icons (one per
    /// trait type, in the enum's order).
    /// </summary>
    public class VisualsResourcesHandler : MonoBehaviour
    {
        public Material constructionMaterial;
        public Material ghostMaterial;
        public Material ghostMaterialError;
        public List<Sprite> geneticTraitSprites;

        public Material GetConstructionMaterial()
        {
            return constructionMaterial;
        }

        public Material GetGhostMaterial()
        {
            return ghostMaterial;
        }

        public Material GetGhostMaterialError()
        {
            return ghostMaterialError;
        }

        public Sprite GetGeneticTraitSprite(DataConfig.GeneticTraitType geneticTraitType)
        {
            return geneticTraitSprites[(int)geneticTraitType];
        }
    }
}
