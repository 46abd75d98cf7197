// Stand-in for the engine's UnityEngine.UI.Slider: a value between minValue and maxValue (whole
// numbers when wholeNumbers is set) that raises onValueChanged whenever it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;
        private float min;
        private float max = 1f;
        private bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public RectTransform fillRect { get; set; }

        public RectTransform handleRect { get; set; }

        /// <summary>Set values are clamped to minValue..maxValue and rounded when wholeNumbers.</summary>
        public float value
        {
            get => current;
            set => Set(value);
        }

        /// <summary>Changing the bound re-clamps value, raising onValueChanged if that moves it.</summary>
        public float minValue
        {
            get => min;
            set
            {
                if (min == value)
                    return;
                min = value;
                Set(current);
            }
        }

        /// <summary>Changing the bound re-clamps value, raising onValueChanged if that moves it.</summary>
        public float maxValue
        {
            get => max;
            set
            {
                if (max == value)
                    return;
                max = value;
                Set(current);
            }
        }

        /// <summary>Turning it on rounds value, raising onValueChanged if that moves it.</summary>
        public bool wholeNumbers
        {
            get => whole;
            set
            {
                if (whole == value)
                    return;
                whole = value;
                Set(current);
            }
        }

        /// <summary>Sets value as the setter does, without raising onValueChanged.</summary>
        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool notify = true)
        {
            float newValue = input < min ? min : (input > max ? max : input);
            if (whole)
                newValue = (float)Math.Round(newValue);
            if (current == newValue)
                return;
            current = newValue;
            if (notify)
                onValueChanged.Invoke(current);
        }
    }
}
