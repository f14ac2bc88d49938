/*
 * Holds a range value for a slider, clamped between zero and the midpoint of the slider's min and
 * max; with min 0 and max 10, setting 7 stores 5.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class RangeSlider : MonoBehaviour
    {
        public Slider slider;
        public RectTransform rangeRect;
        public RectTransform sliderRect;
        public RectTransform sliderArea;
        public RectTransform sliderContainer;

        private float _range;

        public float Range
        {
            get { return _range; }
            set
            {
                var sliderMiddle = Mathf.Lerp(slider.minValue, slider.maxValue, 0.5f);
                _range = Mathf.Clamp(value, 0, sliderMiddle);
                UpdateUI();
            }
        }

        private void Awake()
        {
            slider.onValueChanged.AddListener(OnSliderValueChanged);
        }

        private void OnSliderValueChanged(float value)
        {
            // Reassigning the stored value reruns the clamp against the slider's current bounds
            // and calls UpdateUI each time the slider moves.
            Range = _range;
        }

        private void UpdateUI()
        {
        }
    }
}
