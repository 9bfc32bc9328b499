/*
 * Keeps the list of traits passed to InitAvailableGeneticTraits and answers lookups on it: the
 * trait extracted from a given group, or a random trait weighted by rarity.
 * CreateNewTraitWorldObject makes a trait world object with a new id, writes the trait's values
 * onto it and adds it to an inventory. The static Instance is the handler that woke last and is
 * cleared when that handler is destroyed.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The genetic traits that can be extracted on the planet, and the world objects that carry them.
    /// </summary>
    public class GeneticTraitHandler : NetworkBehaviour
    {
        public static GeneticTraitHandler Instance;

        public GroupData groupGeneticTrait;
        public GroupData groupDnaSequence;

        private List<GeneticTraitData> _availableGeneticTraits = new List<GeneticTraitData>();

        private void Awake()
        {
            Instance = this;
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void InitAvailableGeneticTraits(List<GeneticTraitData> geneticTraits)
        {
            // A null list becomes an empty one, so the lookup and the random pick return null
            // instead of throwing.
            _availableGeneticTraits = geneticTraits ?? new List<GeneticTraitData>();
        }

        public List<GeneticTraitData> GetAllAvailableTraits() => _availableGeneticTraits;
        public Group GetGroupOfGeneticTrait() => GroupsHandler.GetGroupViaId(groupGeneticTrait.id);
        public Group GetGroupOfDnaSequence() => GroupsHandler.GetGroupViaId(groupDnaSequence.id);

        public GeneticTraitData GetGeneticTraitExtractedFromGroup(Group group)
        {
            // Returns the first matching trait, or null when there is none. A trait with no source
            // group never matches.
            return _availableGeneticTraits.Find(trait => trait.GetExtractedFromGroup() != null && trait.GetExtractedFromGroup().id == group.GetId());
        }

        public GeneticTraitData GetRandomGeneticTraitWithRarity()
        {
            // Each trait weighs 1 / rarity: a trait of rarity 10 comes a tenth as often as one of rarity 1.
            float total = 0;
            _availableGeneticTraits.ForEach(trait => total += 1f / trait.rarity);
            // For example, rarities 1 and 4 give a total of 1.25. A pick of 1.1 becomes 0.1 after
            // the first trait and -0.15 after the second, so the second trait is returned.
            float pick = UnityEngine.Random.Range(0f, total);
            foreach (GeneticTraitData trait in _availableGeneticTraits)
            {
                pick -= 1f / trait.rarity;
                if (pick < 0)
                {
                    return trait;
                }
            }
            // Reached when the pick equals the total or rounding keeps it at or above zero. It
            // then returns the last trait, or null for an empty list.
            return _availableGeneticTraits.Count == 0 ? null : _availableGeneticTraits[^1];
        }

        /// <summary>
        /// A colour trait is kept as the object's colour (RGBA bytes of the value), any other as its trait value.
        /// </summary>
        public void SetWorldObjectValuesForAGivenGeneticTrait(WorldObject worldObject, GeneticTraitData.SerializedData serializedData)
        {
            DataConfig.GeneticTraitType type = (DataConfig.GeneticTraitType)serializedData.geneticTraitType;
            worldObject.SetGeneticTraitType(type);
            // Colour types are recognised by "Color" appearing in the enum member's name.
            if (type.ToString().Contains("Color"))
            {
                // BitConverter follows the machine's byte order, so on a little-endian host byte 0
                // is the lowest byte of the int.
                byte[] rgba = BitConverter.GetBytes(serializedData.geneticTraitValue);
                worldObject.SetColor(new Color32(rgba[0], rgba[1], rgba[2], rgba[3]));
            }
            else
            {
                worldObject.SetGeneticTraitValue(serializedData.geneticTraitValue);
            }
        }

        public void CreateNewTraitWorldObject(GeneticTraitData geneticTrait, Inventory inventory)
        {
            WorldObject worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GetGroupOfGeneticTrait(), WorldObjectsIdHandler.GetNewWorldObjectIdForDb());
            SetWorldObjectValuesForAGivenGeneticTrait(worldObject, geneticTrait.AsSerializedData());
            InventoriesHandler.Instance.AddItemToInventory(worldObject, inventory);
        }
    }
}
