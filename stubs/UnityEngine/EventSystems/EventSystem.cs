// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system and the selected object,
// with OnSelect/OnDeselect sent to the handlers on the objects that gain and lose the selection.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set
            {
                if (value == null || !systems.Remove(value)) return;
                systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting { get; private set; }

        void OnEnable() => systems.Add(this);
        void OnDisable() => systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != m_CurrentSelected)
            {
                // A handler exception here propagates out and leaves alreadySelecting true, unlike
                // Unity, whose ExecuteEvents logs each handler's exception and goes on to the
                // next.
                foreach (IDeselectHandler h in Handlers<IDeselectHandler>(m_CurrentSelected)) h.OnDeselect(pointer);
                m_CurrentSelected = selected;
                foreach (ISelectHandler h in Handlers<ISelectHandler>(m_CurrentSelected)) h.OnSelect(pointer);
            }
            alreadySelecting = false;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }
    }
}
