// Stand-in for UnityEngine.UI.Image: sprite, colour and fill settings of an image; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [Range(0, 1)] [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => activeSprite; set => m_OverrideSprite = value; }
        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public override void SetNativeSize()
        {
            Sprite s = activeSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            // Unity divides this size by the sprite's pixelsPerUnit over the canvas's
            // referencePixelsPerUnit; here the rect size is used unscaled.
            rt.sizeDelta = s.rect.size;
        }
    }
}
