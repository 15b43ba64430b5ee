// Stand-in for UnityEngine.EventSystems' event data: what the player passes when it raises a UI event.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        /// <summary>
        /// A null event system gives null here and makes the setter do nothing; Unity's property
        /// dereferences it and throws.
        /// </summary>
        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
