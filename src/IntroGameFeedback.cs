/*
 * Gives every button found at Start, inactive ones included, a hover sound and a slight scale-up
 * on hover; buttons created later get neither.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class IntroGameFeedback : MonoBehaviour
    {
        public AudioSource soundContainer;
        public AudioClip uiHoverSound;

        void Start()
        {
            var allButtons = FindObjectsByType<Button>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (var button in allButtons)
            {
                EventsHelpers.AddTriggerEvent(button.gameObject, EventTriggerType.PointerEnter, PlayIntroButtonHover);
                button.gameObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent(new Vector3(0.05f, 0.05f, 0.05f));
            }
        }

        /// <summary>
        /// Other scripts also call this directly without arguments, so the callback data may be
        /// null.
        /// </summary>
        public void PlayIntroButtonHover(EventTriggerCallbackData eventTriggerCallbackData = null)
        {
            soundContainer.PlayOneShot(uiHoverSound);
        }
    }
}
