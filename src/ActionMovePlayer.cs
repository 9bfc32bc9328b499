/*
 * Teleports the active player to a destination object's position, keeping the player's current
 * rotation; with no destination set, the component removes itself. Hovering shows the configured
 * cursor text and a "Climb" gamepad hint.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionMovePlayer : Actionnable
    {
        public GameObject destination;
        public string uiLocalizationCode;

        public override void OnAction()
        {
            if (destination == null)
            {
                // Destroy(this) removes only this component, not its game object.
                Destroy(this);
                return;
            }

            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            player.SetPlayerPlacement(destination.transform.position, player.transform.rotation);
            base.OnAction();
        }

        public override void OnHover()
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
                _hudHandler.DisplayCursorText(uiLocalizationCode);
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Climb", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        void OnDestroy()
        {
            // Clears the cursor text only if it still shows uiLocalizationCode.
            _hudHandler.CleanCursorTextIfCode(uiLocalizationCode);
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Climb", false);
            }
        }
    }
}
