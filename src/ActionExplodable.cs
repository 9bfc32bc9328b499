/*
 * Sets the parent SettingProxy to a fixed value, 3 by default, when the player triggers it. Action
 * and hover do nothing once the setting already equals that value, before the local player's
 * multitool is known, or in deconstruct mode, so the prompt goes away after one use.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionExplodable : Actionnable
    {
        private SettingProxy _proxy;
        private static PlayerMultitool _playerMultitool;

        [SerializeField]
        private int _settingValue = 3;

        public override void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                // Resolved only after the local player starts; the null checks below cover calls
                // that come earlier.
                _playerMultitool = _playerMultitool != null ? _playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
            });

            _proxy = GetComponentInParent<SettingProxy>();
        }

        public override void OnAction()
        {
            if (_proxy.GetSetting() == _settingValue || _playerMultitool == null || _playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            _proxy.SetSetting(_settingValue);
            // Clears the prompt at once, since hover no longer shows it now that the setting
            // matches.
            OnHoverOut();

            base.OnAction();
        }

        public override void OnHover()
        {
            if (_proxy.GetSetting() == _settingValue || _playerMultitool == null || _playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_Trigger");
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Cleanup and base.OnHoverOut run only while _hovering is set.
            if (_hovering)
            {
                OnDestroy();
                base.OnHoverOut();
            }
        }

        void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_Trigger");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", false);
            }
        }
    }
}
