// Stand-in for UnityEngine.UI.InputField (and, with its own label type, TMPro.TMP_InputField): the text (shown in textComponent, placeholder while empty),
// onValueChanged when it changes, focus while selected, and onEndEdit when editing ends. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : InputFieldBase<Text> { }

    public abstract class InputFieldBase<TLabel> : Selectable, ISubmitHandler where TLabel : Graphic
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected TLabel m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] protected string m_Text = "";
        bool m_AllowInput;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public TLabel textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public bool isFocused => m_AllowInput;

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) SetText(m_Text.Substring(0, m_CharacterLimit), true);
            }
        }

        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value = (value ?? "").Replace("\0", string.Empty);
            m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null) ((ITextLabel)m_TextComponent).text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        void OnEnable() => UpdateLabel();

        void OnDisable() => DeactivateInputField();

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            // Unity also needs a textComponent with a font and only turns focus on in its next
            // LateUpdate; here isFocused is true at once.
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            // Unity raises onEndEdit only when textComponent is set and the field is interactable,
            // and first restores the old text if editing was cancelled; here it is always raised.
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !isFocused) ActivateInputField();
        }
    }
}
