/*
 * Fills the hover panel's text fields from a group, then activates the panel. Each block switch
 * that is off writes an empty string to its field, so text from a previously shown group never
 * lingers. Hide only deactivates the object.
 */
using System;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The panel that tells about a hovered group: its name and, when asked, its description, its recipe, the units it
    /// generates and the genetic trait it gives.
    /// </summary>
    public class GroupInfosDisplayer : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public TextMeshProUGUI textDescription;
        public TextMeshProUGUI textRecipe;
        public TextMeshProUGUI textUnits;
        public TextMeshProUGUI textGeneticTrait;

        public void Show(Group group, GroupInfosDisplayerBlocksSwitches blocksSwitches)
        {
            textName.text = Readable.GetGroupName(group);
            textDescription.text = blocksSwitches.showDescription ? Readable.GetGroupDescription(group) : "";
            // The recipe's ingredient groups are turned into readable names and joined with
            // commas, so three ingredients give "A, B, C".
            textRecipe.text = blocksSwitches.showRecipe ? string.Join(", ", group.GetRecipe().GetIngredientsGroupInRecipe().ConvertAll(Readable.GetGroupName)) : "";
            // Cleared first because the loop below only appends, one line per unit type.
            textUnits.text = "";
            foreach (DataConfig.WorldUnitType unitType in Enum.GetValues(typeof(DataConfig.WorldUnitType)))
            {
                // Only a constructible with a nonzero rate for this type adds a line, and lines
                // follow the enum's order.
                if (blocksSwitches.showUnits && group is GroupConstructible constructible && constructible.GetGroupUnitGeneration(unitType) != 0)
                {
                    textUnits.text += Readable.GetReadableUnitGeneration(unitType, constructible.GetGroupUnitGeneration(unitType)) + "\n";
                }
            }
            // The field is empty when the group yields no trait or when its switch is off.
            GeneticTraitData geneticTrait = GeneticTraitHandler.Instance.GetGeneticTraitExtractedFromGroup(group);
            textGeneticTrait.text = blocksSwitches.showGeneticTraitForGroup && geneticTrait != null ? Readable.GetGeneticTraitName(geneticTrait.GetGeneticTraitType()) : "";
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
