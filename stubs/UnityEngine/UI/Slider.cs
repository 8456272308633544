// Stand-in for Unity's UI Slider: value clamped to [minValue, maxValue] (rounded if wholeNumbers), onValueChanged on change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Slider : Selectable
    {
        [Serializable]
        public partial class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float minValueValue;
        [SerializeField] private float maxValueValue = 1f;
        [SerializeField] private bool wholeNumbersValue;
        [SerializeField] private float valueValue;
        [SerializeField] private SliderEvent onValueChangedValue = new SliderEvent();

        public float minValue
        {
            get => minValueValue;
            set { minValueValue = value; Set(valueValue, true); }
        }

        public float maxValue
        {
            get => maxValueValue;
            set { maxValueValue = value; Set(valueValue, true); }
        }

        public virtual float value
        {
            get => wholeNumbersValue ? (float)Math.Round(valueValue) : valueValue;
            set => Set(value, true);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, minValueValue, maxValueValue);
            if (wholeNumbersValue)
                clamped = (float)Math.Round(clamped);
            if (valueValue == clamped)
                return;
            // Nothing visual moves here, unlike Unity's Slider, which also updates its fill and
            // handle when the value changes.
            valueValue = clamped;
            if (notify)
                onValueChangedValue.Invoke(clamped);
        }
    }
}
