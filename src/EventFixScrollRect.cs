/*
 * Passes every scroll event that reaches this object's EventTrigger on to the nearest ScrollRect
 * on this object or a parent, so that ScrollRect still scrolls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class EventFixScrollRect : MonoBehaviour
    {
        private void Start()
        {
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.Scroll, OnScroll);
        }

        private void OnScroll(EventTriggerCallbackData eventTriggerCallbackData)
        {
            GetComponentInParent<ScrollRect>().OnScroll(eventTriggerCallbackData.pointerEventData);
        }
    }
}
