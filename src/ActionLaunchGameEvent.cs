/*
 * Starts a GameEvent after a configurable delay when the player acts on this object. With no event
 * assigned, each hover searches the scene and picks the nearest GameEvent, which is then kept for
 * later hovers. Hovering shows the "UI_Trigger" text and a "Trigger" gamepad hint, and both are
 * cleared on hover-out or destruction.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionLaunchGameEvent : Actionnable
    {
        [Tooltip("If not set, will search for the closest game event in world")]
        public GameEvent gameEvent;

        public int delayInSec = 0;

        void Init()
        {
            // The search runs only while gameEvent is null, so the first match is cached.
            if (gameEvent == null)
            {
                GameEvent[] searchedGames = FindObjectsByType<GameEvent>(FindObjectsSortMode.None);
                // Starting bound for the search, so only events closer than this can be chosen;
                // for events at distances 10 and 4, the one at 4 wins.
                float minDist = 1000000000;
                foreach (GameEvent game in searchedGames)
                {
                    float newDist = Vector3.Distance(gameObject.transform.position, game.gameObject.transform.position);
                    if (newDist < minDist)
                    {
                        minDist = newDist;
                        gameEvent = game;
                    }
                }
            }
        }

        public override void OnAction()
        {
            // Each action starts its own coroutine, so repeated actions launch the event once per
            // action.
            StartCoroutine(WaitAndLaunchEvent());
            base.OnAction();
        }

        IEnumerator WaitAndLaunchEvent()
        {
            // The whole seconds in delayInSec are waited before StartEvent runs.
            yield return new WaitForSeconds(delayInSec);
            LaunchGameEvent();
        }

        void LaunchGameEvent()
        {
            gameEvent.StartEvent();
        }


        public override void OnHover()
        {
            Init();

            if (!GamepadConfig.Instance.GetIsUsingController())
                _hudHandler.DisplayCursorText("UI_Trigger");
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        void OnDestroy()
        {
            // Clears the cursor text only if it still shows "UI_Trigger".
            _hudHandler.CleanCursorTextIfCode("UI_Trigger");
            if (GamepadConfig.Instance != null)
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", false);
        }
    }
}
