/*
 * Shows one list of objects and hides another depending on whether the linked story event has
 * fired, and can destroy its own object once it has. Progress here is binary: either 0 or set to
 * exactly 1 on trigger, with no animation in between.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventShowDependingOnStoryEvent : GameEvent
    {
        public List<GameObject> toShowWhenStoryEventIsSet;
        public List<GameObject> toHideWhenStoryEventIsSet;
        public bool completlyDestroyInsteadOfHiding;

        public override void UpdateEvent()
        {
            foreach(GameObject gameObject in toShowWhenStoryEventIsSet)
            {
                gameObject.SetActive(eventState == 1);
            }

            foreach (GameObject gameObject in toHideWhenStoryEventIsSet)
            {
                gameObject.SetActive(eventState != 1);
            }

            // Disabling here means that after a trigger, Update runs for at most one frame, just
            // long enough to reach this method with the state at 1.
            enabled = false;
            if (completlyDestroyInsteadOfHiding && eventState == 1)
            {
                // Destroys the GameObject this component sits on, not the list entries; any listed
                // objects that are its children go with it.
                Destroy(gameObject);
            }
        }

        public override void AnEventHasBeenTriggered(StoryEventData _storyEvent)
        {
            if (_storyEvent == linkedStoryEvent)
            {
                eventState = 1;
            }
            base.AnEventHasBeenTriggered(_storyEvent);
        }
    }
}
