// Stand-in for the HSVPicker asset: a colour picker holding its colour (RGB and HSV) with real events, and the sliders bound to it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace HSVPicker
{
    public enum ColorValues { R, G, B, A, Hue, Saturation, Value }

    [Serializable]
    public class ColorChangedEvent : UnityEvent<Color> { }

    public class ColorPicker : MonoBehaviour
    {
        public ColorChangedEvent onValueChanged = new ColorChangedEvent();
        public event Action<float, float, float> onHSVChanged;
        float _h, _s = 1f, _v = 1f;
        Color _color = new Color(1f, 0f, 0f, 1f);

        public Color CurrentColor
        {
            get => _color;
            set
            {
                if (_color == value)
                    return;
                _color = value;
                RgbToHsv(value.r, value.g, value.b, out _h, out _s, out _v);
                Changed();
            }
        }

        public void AssignColor(ColorValues type, float value)
        {
            switch (type)
            {
                case ColorValues.R: _color.r = value; break;
                case ColorValues.G: _color.g = value; break;
                case ColorValues.B: _color.b = value; break;
                case ColorValues.A: _color.a = value; break;
                case ColorValues.Hue: _h = value; break;
                case ColorValues.Saturation: _s = value; break;
                case ColorValues.Value: _v = value; break;
            }
            if (type <= ColorValues.A)
                RgbToHsv(_color.r, _color.g, _color.b, out _h, out _s, out _v);
            else
                _color = HsvToRgb(_h, _s, _v, _color.a);
            Changed();
        }

        void Changed()
        {
            onHSVChanged?.Invoke(_h, _s, _v);
            onValueChanged.Invoke(_color);
        }

        static void RgbToHsv(float r, float g, float b, out float h, out float s, out float v)
        {
            float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
            v = max;
            s = max > 0f ? d / max : 0f;
            if (d <= 0f)
                h = 0f;
            else if (max == r)
                h = ((g - b) / d + (g < b ? 6f : 0f)) / 6f;
            else if (max == g)
                h = ((b - r) / d + 2f) / 6f;
            else
                h = ((r - g) / d + 4f) / 6f;
        }

        static Color HsvToRgb(float h, float s, float v, float a)
        {
            float f = (h - (float)Math.Floor(h)) * 6f;
            int i = (int)Math.Floor(f) % 6;
            f -= (float)Math.Floor(f);
            float p = v * (1f - s), q = v * (1f - f * s), t = v * (1f - (1f - f) * s);
            switch (i)
            {
                case 0: return new Color(v, t, p, a);
                case 1: return new Color(q, v, p, a);
                case 2: return new Color(p, v, t, a);
                case 3: return new Color(p, q, v, a);
                case 4: return new Color(t, p, v, a);
                default: return new Color(v, p, q, a);
            }
        }
    }

    public class BoxSlider : Selectable
    {
        [Serializable]
        public class BoxSliderEvent : UnityEvent<float, float> { }
        public BoxSliderEvent onValueChanged = new BoxSliderEvent();
        float _value, _valueY;

        public float value { get => _value; set => Set(value, _valueY, true); }
        public float valueY { get => _valueY; set => Set(_value, value, true); }
        public void SetValueWithoutNotify(float x, float y) => Set(x, y, false);

        void Set(float x, float y, bool notify)
        {
            // Both axes are clamped to the fixed range 0 to 1 in this stub, unlike the asset's
            // BoxSlider, whose minValue and maxValue set the range.
            x = Math.Clamp(x, 0f, 1f);
            y = Math.Clamp(y, 0f, 1f);
            if (x == _value && y == _valueY)
                return;
            _value = x;
            _valueY = y;
            if (notify)
                onValueChanged.Invoke(x, y);
        }
    }

    [RequireComponent(typeof(BoxSlider))]
    public class SVBoxSlider : MonoBehaviour
    {
        public ColorPicker picker;
        BoxSlider _slider;

        void Awake()
        {
            _slider = GetComponent<BoxSlider>();
            _slider.onValueChanged.AddListener((s, v) =>
            {
                picker.AssignColor(ColorValues.Saturation, s);
                picker.AssignColor(ColorValues.Value, v);
            });
            picker.onHSVChanged += (h, s, v) => _slider.SetValueWithoutNotify(s, v);
        }
    }

    [RequireComponent(typeof(Slider))]
    public class ColorSlider : MonoBehaviour
    {
        public ColorPicker hsvpicker;
        public ColorValues type;
        Slider _slider;

        void Awake()
        {
            _slider = GetComponent<Slider>();
            _slider.onValueChanged.AddListener(value => hsvpicker.AssignColor(type, value));
            hsvpicker.onHSVChanged += (h, s, v) => _slider.SetValueWithoutNotify(type == ColorValues.Hue ? h : type == ColorValues.Saturation ? s : type == ColorValues.Value ? v
                : type == ColorValues.R ? hsvpicker.CurrentColor.r : type == ColorValues.G ? hsvpicker.CurrentColor.g : type == ColorValues.B ? hsvpicker.CurrentColor.b : hsvpicker.CurrentColor.a);
        }
    }
}
