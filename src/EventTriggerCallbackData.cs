/*
 * The argument handed to EventsHelpers callbacks: an optional group plus the pointer data.
 */
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class EventTriggerCallbackData
    {
        public Group group;
        public PointerEventData pointerEventData;
    }
}
