/*
 * Shows one content tab at a time, picked by index from a tab button or by stepping left or right.
 * The button of the visible tab is made non-interactable. When a controller is in use, the first
 * selectable in the newly shown tab gets focus. tabsButtons needs at least as many entries as
 * tabsContent, since the two lists share indexes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class OptionsPanel : MonoBehaviour
    {
        public List<GameObject> tabsContent;
        public List<GameObject> tabsButtons;

        private void Start()
        {
            for (int i = 0; i < tabsContent.Count; i++)
            {
                tabsContent[i].SetActive(i == 0);
            }

            UpdateButtons();
        }

        private void OnEnable()
        {
            // Focus only moves when GamepadConfig reports controller input; it goes to the first
            // Selectable of the active tab.
            if (GamepadConfig.Instance.GetIsUsingController())
            {
                for (int i = 0; i < tabsContent.Count; i++)
                {
                    if (tabsContent[i].activeSelf)
                    {
                        tabsContent[i].GetComponentInChildren<Selectable>().Select();
                        return;
                    }
                }
            }
        }

        public void OnClickTab(int _tabIndex)
        {
            for (int i = 0; i < tabsContent.Count; i++)
            {
                tabsContent[i].SetActive(i == _tabIndex);
            }

            UpdateButtons();
        }

        public void OnTabLeft()
        {
            bool previousWasActive = false;
            // Walks from last to first, so the tab just below the active one is reached right
            // after it. With tab 2 of 3 active, tab 2 is hidden, tab 1 is selected and shown, and
            // tab 0 stays hidden. When tab 0 is active it stays shown and nothing changes.
            for (int i = tabsContent.Count - 1; i >= 0; i--)
            {
                if (tabsContent[i].activeSelf)
                {
                    previousWasActive = true;
                    // dont dactivate fist tab
                    if (i > 0)
                    {
                        tabsContent[i].SetActive(false);
                    }
                }
                else
                {
                    if (previousWasActive)
                    {
                        // Passing true finds the Selectable while the tab is still inactive.
                        tabsContent[i].GetComponentInChildren<Selectable>(true).Select();
                    }
                    tabsContent[i].SetActive(previousWasActive);
                    previousWasActive = false;
                }
            }

            UpdateButtons();
        }

        public void OnTabRight()
        {
            bool previousWasActive = false;
            // Mirrors OnTabLeft by walking forward, so the last tab stays shown if it is already
            // active.
            for (int i = 0; i < tabsContent.Count; i++)
            {
                if (tabsContent[i].activeSelf)
                {
                    previousWasActive = true;
                    // dont dactivate last tab
                    if (i < tabsContent.Count - 1)
                    {
                        tabsContent[i].SetActive(false);
                    }
                }
                else
                {
                    if (previousWasActive)
                    {
                        tabsContent[i].GetComponentInChildren<Selectable>(true).Select();
                    }
                    tabsContent[i].SetActive(previousWasActive);
                    previousWasActive = false;
                }
            }

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            for (int i = 0; i < tabsContent.Count; i++)
            {
                // The visible tab's button is disabled and the others can be clicked.
                tabsButtons[i].GetComponent<Selectable>().interactable = !tabsContent[i].activeSelf;
            }
        }
    }
}
