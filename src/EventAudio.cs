/*
 * Plays the shared UI hover sound whenever the pointer enters this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class EventAudio : MonoBehaviour
    {
        /// <summary>
        /// Each call adds one more PointerEnter entry, so calling it twice plays the sound twice
        /// per hover.
        /// </summary>
        public void SetUiHoverAudio()
        {
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerEnter, OnHover);
        }

        private void OnHover(EventTriggerCallbackData eventTriggerCallbackData)
        {
            Managers.GetManager<GlobalAudioHandler>().PlayUiHover();
        }
    }
}
