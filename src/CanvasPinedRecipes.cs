/*
 * Keeps up to maxPinedRecipes pinned groups and rebuilds the whole HUD list after each change.
 * AddPinedRecipe toggles: a pinned group is removed, and a new one is added only while there is
 * room. A full list returns early, with no change and no rebuild.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Recipes pinned from the craft and construction windows, listed on the HUD with their
    /// ingredients. Pinning a pinned recipe again unpins it.
    /// </summary>
    public class CanvasPinedRecipes : MonoBehaviour
    {
        public GameObject pinedRecipesContainer;
        public int maxPinedRecipes = 3;

        private List<Group> _pinedRecipes = new List<Group>();

        public bool GetIsPinPossible()
        {
            return _pinedRecipes.Count < maxPinedRecipes;
        }

        public void AddPinedRecipe(Group group)
        {
            // Remove returns false when the group was not pinned, so false means this call pins
            // and true means it unpins.
            if (!_pinedRecipes.Remove(group))
            {
                if (!GetIsPinPossible())
                {
                    return;
                }
                _pinedRecipes.Add(group);
            }

            // Every row is rebuilt from the list, so rows appear in the order of pinning.
            GameObjects.DestroyAllChildren(pinedRecipesContainer, false);
            foreach (Group pinedGroup in _pinedRecipes)
            {
                var ingredients = new List<string>();
                foreach (Group ingredient in pinedGroup.GetRecipe().GetIngredientsGroupInRecipe())
                {
                    ingredients.Add(Readable.GetGroupName(ingredient));
                }
                // Each row is a new GameObject named after the group id. Its text is the group
                // name, " : " and the ingredient names joined by ", ".
                var recipeObject = new GameObject(pinedGroup.id);
                recipeObject.AddComponent<TextMeshProUGUI>().text = Readable.GetGroupName(pinedGroup) + " : " + string.Join(", ", ingredients);
                recipeObject.transform.SetParent(pinedRecipesContainer.transform);
            }
        }
    }
}
