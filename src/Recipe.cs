/*
 * Turns ingredient data entries into a list of Group objects looked up by trimmed id, skipping
 * null entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class Recipe
    {
        private List<Group> _ingredientsGroups;

        public Recipe(List<GroupDataItem> groupItemDatasIngredients)
        {
            _ingredientsGroups = new List<Group>();
            foreach (var groupItemData in groupItemDatasIngredients)
            {
                if (groupItemData == null)
                {
                    continue;
                }
                
                var group = GroupsHandler.GetGroupViaId(groupItemData.id.Trim());
                _ingredientsGroups.Add(group);
            }
        }

        public List<Group> GetIngredientsGroupInRecipe()
        {
            // Returns the stored list itself, so changes by callers alter this recipe; a repeated
            // ingredient appears once per entry.
            return _ingredientsGroups;
        }
    }
}
