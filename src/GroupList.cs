/*
 * Builds a grid of group icons. Each group gets a generated GameObject holding an Image and a
 * hover handler that shows the group's info with the given switches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupList : MonoBehaviour
    {
        public GridLayoutGroup grid;

        public void ClearGrid()
        {
            GameObjects.DestroyAllChildren(grid.gameObject, false);
        }

        public GameObject AddGroup(Group group, GroupInfosDisplayerBlocksSwitches blocksSwitches)
        {
            var imageObject = new GameObject(group.id);
            imageObject.AddComponent<Image>().sprite = group.GetImage();
            imageObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(group, blocksSwitches);
            // Parenting under the grid lets the GridLayoutGroup place the icon. Scale is reset
            // afterwards because SetParent keeps world scale by default, which would otherwise
            // carry the canvas scale into the icon.
            imageObject.transform.SetParent(grid.transform);
            imageObject.transform.localScale = new Vector3(1f, 1f, 1f);
            return imageObject;
        }
    }
}
