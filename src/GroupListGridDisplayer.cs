/*
 * One category's section in a group list: the title shows the category's readable name when set,
 * and can be hidden.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class GroupListGridDisplayer : MonoBehaviour
    {
        public DataConfig.GroupCategory groupCategory;
        public TextMeshProUGUI title;

        public void HideTitle()
        {
            title.gameObject.SetActive(false);
        }

        public void SetTitle()
        {
            title.text = Readable.GetGroupCategory(groupCategory);
            title.gameObject.SetActive(true);
        }
    }
}
