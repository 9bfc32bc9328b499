/*
 * Opens the color picker for the attached WorldObjectColor when the player acts, unless the
 * multitool is in deconstruct mode. Hovering shows a cursor prompt (mouse only) and the gamepad
 * hint, and hover-out reuses the OnDestroy cleanup to clear both.
 */
namespace SpaceCraft
{
    public class ActionColorWorldObject : Actionnable
    {
        public WorldObjectColor worldObjectColor;

        static PlayerMultitool playerMultitool;

        public override void OnAction()
        {
            // The multitool is static, so the first instance to act resolves it from the active
            // player and every instance reuses it.
            playerMultitool = playerMultitool != null ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
            if (playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct) return;

            if (worldObjectColor == null) return;
            UiWindowColorPicker colorPicker = Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.ColorPicker) as UiWindowColorPicker;
            colorPicker.SetColorWorldObject(worldObjectColor);
        }

        public override void OnHover()
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_change_color");
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible("ChangeColor", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_change_color");
            // The hint is hidden only when GamepadConfig.Instance exists; the cursor text is
            // cleared only if it still shows this code.
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("ChangeColor", false);
            }
        }
    }
}
