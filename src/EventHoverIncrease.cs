/*
 * Enlarges this object by a fixed offset while the pointer is over it. The scale is restored on
 * pointer exit or when the object is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class EventHoverIncrease : MonoBehaviour
    {
        private Vector3 _originalScale;
        private Vector3 _increase;

        public void SetHoverGroupEvent()
        {
            // The default adds 0.1 on each axis, so a scale of (1,1,1) becomes (1.1,1.1,1.1).
            SetHoverGroupEvent(new Vector3(0.1f, 0.1f, 0.1f));
        }

        public void SetHoverGroupEvent(Vector3 increase)
        {
            _increase = increase;
            // The scale captured at setup is the one that gets restored, so a later scale change
            // is undone on the next exit or disable.
            _originalScale = transform.localScale;
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerEnter, OnHover);
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerExit, OnHoverOut);
        }

        private void OnHover(EventTriggerCallbackData eventTriggerCallbackData)
        {
            transform.localScale = _originalScale + _increase;
        }

        private void OnHoverOut(EventTriggerCallbackData eventTriggerCallbackData)
        {
            transform.localScale = _originalScale;
        }

        private void OnDisable()
        {
            transform.localScale = _originalScale;
        }
    }
}
