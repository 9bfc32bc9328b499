/*
 * Shows the infos box while the pointer is over this UI element and hides it on exit.
 * SetInfosBoxVisibility also lets other code toggle it directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class UiShowGameObjectsOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject infosBox;

        public void SetInfosBoxVisibility(bool visible)
        {
            infosBox.SetActive(visible);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SetInfosBoxVisibility(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetInfosBoxVisibility(false);
        }
    }
}
