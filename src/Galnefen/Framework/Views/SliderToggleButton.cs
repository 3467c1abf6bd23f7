using System;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// A ToggleButton holding a 0..1 value, as a volume slider: while it is selected in a focused
    /// group, left and right step the value, and every change raises onNewValue.
    /// </summary>
    public class SliderToggleButton : ToggleButton
    {
        [Range(0f, 1f)] public float value = 1f;
        const float step = 0.1f;

        public event Action<float> onNewValue;

        public void SetValue(float newValue)
        {
            newValue = Mathf.Clamp01(newValue);
            if (Mathf.Approximately(newValue, value))
            {
                return;
            }
            value = newValue;
            onNewValue?.Invoke(value);
        }

        void Update()
        {
            if (!isSelected || group == null || !group.isFocused || GalnefenInput.I == null)
            {
                return;
            }
            if (GalnefenInput.I.IsLeftButtonDown(group.category))
            {
                SetValue(value - step);
            }
            else if (GalnefenInput.I.IsRightButtonDown(group.category))
            {
                SetValue(value + step);
            }
        }
    }
}
