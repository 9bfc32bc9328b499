/*
 * Registers a callback for one EventTrigger event type on a GameObject. It adds an EventTrigger if
 * the object has none, and wraps each event's data together with an optional group.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public static class EventsHelpers
    {
        public static void AddTriggerEvent(GameObject gameObject, EventTriggerType eventTriggerType, Action<EventTriggerCallbackData> callback, Group group = null)
        {
            EventTrigger eventTrigger = gameObject.GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = eventTriggerType;
            entry.callback.AddListener((BaseEventData eventData) =>
            {
                // The as-cast leaves pointerEventData null for events that do not carry
                // PointerEventData.
                callback(new EventTriggerCallbackData { group = group, pointerEventData = eventData as PointerEventData });
            });
            // Entries pile up, because nothing here removes old entries or skips duplicates.
            eventTrigger.triggers.Add(entry);
        }
    }
}
