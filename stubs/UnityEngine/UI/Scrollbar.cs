// Stand-in for UnityEngine.UI.Scrollbar: the value and onValueChanged, raised when it changes. Nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        // As in Unity the input is not clamped here (the scroll view and drag clamp before they call).
        void Set(float input, bool sendCallback)
        {
            if (m_Value == input) return;
            m_Value = input;
            if (sendCallback) onValueChanged.Invoke(input);
        }
    }
}
