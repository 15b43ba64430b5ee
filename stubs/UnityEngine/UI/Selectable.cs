// Stand-in for UnityEngine.UI.Selectable: the interactable flag (with the CanvasGroups above it), the
// target graphic, transition settings and selection through the EventSystem; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor;
        [SerializeField] Color m_HighlightedColor;
        [SerializeField] Color m_PressedColor;
        [SerializeField] Color m_SelectedColor;
        [SerializeField] Color m_DisabledColor;
        [SerializeField] float m_ColorMultiplier;
        [SerializeField] float m_FadeDuration;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color selectedColor { get => m_SelectedColor; set => m_SelectedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
        public float colorMultiplier { get => m_ColorMultiplier; set => m_ColorMultiplier = value; }
        public float fadeDuration { get => m_FadeDuration; set => m_FadeDuration = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = new Color32(255, 255, 255, 255),
            m_HighlightedColor = new Color32(245, 245, 245, 255),
            m_PressedColor = new Color32(200, 200, 200, 255),
            m_SelectedColor = new Color32(245, 245, 245, 255),
            m_DisabledColor = new Color32(200, 200, 200, 128),
            m_ColorMultiplier = 1f,
            m_FadeDuration = 0.1f,
        };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        /// <summary>
        /// Unity tints this graphic with the ColorBlock colour of each state times colorMultiplier;
        /// this stub never changes its colour on hover, press, selection or disabling.
        /// </summary>
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

        // As in Unity: a CanvasGroup above that is not interactable blocks, up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
