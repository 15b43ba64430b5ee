// Stand-in for UnityEngine.UI.Image: sprite, colour and fill settings of an image; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] Sprite m_Sprite;
        Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [Range(0, 1)] [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => activeSprite; set => m_OverrideSprite = value; }
        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }

        public override void SetNativeSize()
        {
            Sprite s = activeSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = s.rect.size;
        }
    }
}
