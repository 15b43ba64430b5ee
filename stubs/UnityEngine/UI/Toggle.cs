// Stand-in for UnityEngine.UI.Toggle and ToggleGroup: isOn raises onValueChanged when it changes; a group
// switches the other toggles off and, unless allowSwitchOff, keeps one on. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        /// <summary>
        /// Unity serializes this field; here it is not serialized, so a toggle that is loaded or
        /// made by Instantiate has no group until the group property is set.
        /// </summary>
        ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void OnEnable()
        {
            if (m_Group == null) return;
            m_Group.RegisterToggle(this);
            if (m_IsOn) m_Group.NotifyToggleOn(this);
        }

        void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unity throws an ArgumentException when the toggle is null or not registered in this
            // group; this stub switches the others off anyway.
            foreach (Toggle t in m_Toggles.ToList())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
    }
}
