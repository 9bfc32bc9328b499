/*
 * Lets a gamepad drive the HSV colour picker and writes the picked colour back to one world
 * object. Each frame, Update turns the navigation stick into movement of the box slider and the
 * hue axis into slower movement of the hue slider. OnOpen caches the ColorPicker found among the
 * children. SetColorWorldObject needs that cache, so it must run after OnOpen; it loads the
 * object's colour and then sends every later change back to that object.
 */
using HSVPicker;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling colorPicker window.
    /// </summary>
    public class UiWindowColorPicker : UiWindow
    {
        #region Fields / Properties

        [SerializeField]
        private BoxSlider _colorSlider;

        [SerializeField]
        private Slider _hueSlider;

        [SerializeField]
        private InputActionReference _inputNavigate;

        [SerializeField]
        private InputActionReference _inputHue;

        [SerializeField]
        private GameObject _gamepadChangeColorButton;

        #endregion

        #region Private Fields

        private ColorPicker _colorPicker;

        #endregion

        #region Loop

        /// <summary>
        /// An event happening on every Update call.
        /// </summary>
        private void Update()
        {
            // Inputs are read every frame and scaled by Time.deltaTime, so a fully pushed stick
            // moves a slider by 1 per second whatever the frame rate: at 60 fps each frame adds
            // about 0.0167.
            var valueJoystick = _inputNavigate.action.ReadValue<Vector2>();
            var valueHue = _inputHue.action.ReadValue<float>();

            if (valueJoystick.x != 0 || valueJoystick.y != 0)
            {
                _colorSlider.value += valueJoystick.x * Time.deltaTime;
                _colorSlider.valueY += valueJoystick.y * Time.deltaTime;
            }

            if (valueHue != 0)
            {
                // The extra 0.1 factor makes hue ten times slower than the box: a full hue input
                // adds 0.1 per second.
                _hueSlider.value += valueHue * Time.deltaTime * 0.1f;
            }
        }

        #endregion

        #region Public Methods
        
        public override DataConfig.UiType GetUiIdentifier()
        {
            // Beyond returning the identifier, this also turns off the post-process layer for this
            // window.
            _shouldDisplayPostProcessLayer = false;
            _uiIdentifier = DataConfig.UiType.ColorPicker;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            if (_colorPicker == null)
            {
                // Looked up once and kept, because SetColorWorldObject reads _colorPicker
                // directly.
                _colorPicker = gameObject.GetComponentInChildren<ColorPicker>();
            }

            base.OnOpen();

            _gamepadChangeColorButton.SetActive(true);
        }

        public void SetColorWorldObject(WorldObjectColor worldObjectColor)
        {
            // Unsubscribe every update of ColorPicker
            _colorPicker.onValueChanged.RemoveAllListeners();

            // The old listeners are gone before this assignment and the new one is added after it,
            // so loading the colour cannot write anything to the previous object or back to this
            // one.
            _colorPicker.CurrentColor = worldObjectColor.GetColor();

            _colorPicker.onValueChanged.AddListener(color =>
            {
                // Alpha is forced to 1, so whatever the picker returns, the object's colour stays
                // opaque.
                color.a = 1f;
                worldObjectColor.SetColor(color);
            });
        }

        /// <summary>
        /// An event that happening after closing an Ui window.
        /// </summary>
        public override void OnClose()
        {
            _gamepadChangeColorButton.SetActive(false);
            base.OnClose();
        }

        #endregion
    }
}
