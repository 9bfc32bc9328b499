/*
 * Shows the group infos panel for the stored group while the pointer is over this object and hides
 * it on exit, using the DisplayersHandler manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class EventHoverShowGroup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Group _group;
        private GroupInfosDisplayerBlocksSwitches _blocksSwitches;

        /// <summary>
        /// Show receives whatever is stored here, which is null until this method has been called.
        /// </summary>
        public void SetHoverGroupEvent(Group group, GroupInfosDisplayerBlocksSwitches blocksSwitches)
        {
            _group = group;
            _blocksSwitches = blocksSwitches;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().Show(_group, _blocksSwitches);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().Hide();
        }
    }
}
