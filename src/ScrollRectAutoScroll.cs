/*
 * Keeps the selected element of a scroll list in view. Each frame, a newly selected item scrolls
 * the list in proportion to its place among the items gathered by Refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class ScrollRectAutoScroll : MonoBehaviour
    {
        private ScrollRect _scrollRect;
        private List<Selectable> _selectables = new List<Selectable>();
        private GameObject _lastSelected;

        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
        }

        /// <summary>
        /// Call this after the content changes; until the first call the list is empty and nothing
        /// scrolls. Clearing _lastSelected lets the current selection be handled again.
        /// </summary>
        public void Refresh()
        {
            _selectables.Clear();
            _selectables.AddRange(_scrollRect.content.GetComponentsInChildren<Selectable>());
            _lastSelected = null;
            _scrollRect.verticalNormalizedPosition = 1f;
        }

        private void Update()
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null || selected == _lastSelected)
            {
                return;
            }
            _lastSelected = selected;
            int index = _selectables.IndexOf(selected.GetComponent<Selectable>());
            if (index >= 0 && _selectables.Count > 1)
            {
                // With 5 items, index 0 gives 1 (the top), index 2 gives 0.5 and index 4 gives 0
                // (the bottom). A single item is skipped, which avoids dividing by zero.
                _scrollRect.verticalNormalizedPosition = 1f - (float)index / (_selectables.Count - 1);
            }
        }
    }
}
