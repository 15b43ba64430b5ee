// Stand-in for UnityEngine.UI.RawImage: the texture and UV rect an image shows; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }

        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Texture == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }
}
