// Stand-in for UnityEngine.UI.Slider: value, range and events; the value is clamped to the range (and
// rounded with wholeNumbers), onValueChanged is raised only when it changes. Nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;

        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();   // serialized: Instantiate keeps its listeners

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // As in Unity, a new range or wholeNumbers re-applies the value and reports it if it moved.
        public float minValue
        {
            get => m_MinValue;
            set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value, true); }
        }

        public virtual float value
        {
            get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) onValueChanged.Invoke(newValue);
        }
    }
}
