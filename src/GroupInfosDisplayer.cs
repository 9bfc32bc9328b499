using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The panel that tells about a hovered group: its name and, when asked, its description.
    /// </summary>
    public class GroupInfosDisplayer : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public TextMeshProUGUI textDescription;

        public void Show(Group group, GroupInfosDisplayerBlocksSwitches blocksSwitches)
        {
            textName.text = Readable.GetGroupName(group);
            textDescription.text = blocksSwitches.showDescription ? Readable.GetGroupDescription(group) : "";
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
