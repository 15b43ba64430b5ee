// Stand-in for UnityEngine.UI.Dropdown (and, with its own label type, TMPro.TMP_Dropdown): the option list and the chosen index (clamped to the options,
// onValueChanged when it changes), shown in captionText. The list is never opened or drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : DropdownBase<Text> { }

    public abstract class DropdownBase<TLabel> : Selectable where TLabel : Graphic
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] TLabel m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();

        /// <summary>
        /// Unity keeps this event in a serialized field, so its inspector listeners load and
        /// Instantiate copies them; this auto-property is not serialized.
        /// </summary>
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public TLabel captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }

        public List<OptionData> options
        {
            get => m_Options;
            set { m_Options = value; RefreshShownValue(); }
        }

        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            // Unity makes this early return only in play mode; here it also holds in edit mode.
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            if (m_CaptionText != null) ((ITextLabel)m_CaptionText).text = data?.text ?? "";
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        void Start() => RefreshShownValue();
    }
}
