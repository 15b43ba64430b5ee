// Stand-in for UnityEngine.UI.ScrollRect: content, viewport, scroll axes and the normalized scroll
// position kept as a value, in step with the scrollbars both ways; setting it moves the content so that
// 0 shows its start and 1 its end in the viewport (the scroll view itself when there is none), and
// onValueChanged is raised when the position changes. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set { Unlink(); m_HorizontalScrollbar = value; Link(); }
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { Unlink(); m_VerticalScrollbar = value; Link(); }
        }

        public float horizontalNormalizedPosition
        {
            // Unity computes this from where the content sits in the viewport now; here it is the
            // last value set, so moving the content directly does not change it.
            get => m_NormalizedPosition.x;
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => SetNormalizedPosition(value, 1);
        }

        void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content != null)
            {
                // The content's edges in the viewport's space; the part hidden outside it scrolls.
                RectTransform view = m_Viewport != null ? m_Viewport : (RectTransform)transform;
                var corners = new Vector3[4];
                m_Content.GetWorldCorners(corners);
                float min = view.InverseTransformPoint(corners[0])[axis];
                float hidden = view.InverseTransformPoint(corners[2])[axis] - min - view.rect.size[axis];
                Vector2 position = m_Content.anchoredPosition;
                position[axis] += view.rect.min[axis] - value * hidden - min;
                m_Content.anchoredPosition = position;
            }
            if (m_NormalizedPosition[axis] == value) return;
            m_NormalizedPosition[axis] = value;
            Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null) bar.SetValueWithoutNotify(value);
            // Unity raises onValueChanged from LateUpdate in a frame where the position moved;
            // here it is raised at once, inside the setter or the scrollbar callback.
            onValueChanged.Invoke(m_NormalizedPosition);
        }

        void Link()
        {
            if (!isActiveAndEnabled) return;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        void Unlink()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
        }

        void OnEnable()
        {
            Unlink();
            Link();
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.y);
        }

        void OnDisable() => Unlink();
    }
}
