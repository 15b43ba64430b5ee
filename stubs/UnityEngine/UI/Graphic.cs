// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast flag of a UI
// element; cross-fades land on the target at once, dirty marks do nothing. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>
        /// Unity gets this from Canvas.GetDefaultCanvasMaterial(); here it is one Material with no
        /// shader, made on first use and shared by every Graphic.
        /// </summary>
        public virtual Material defaultMaterial => s_DefaultUI ??= new Material((Shader)null) { name = "Default UI Material" };
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer r = canvasRenderer;
            if (r == null || (!useRGB && !useAlpha)) return;
            Color current = r.GetColor();
            r.SetColor(new Color(useRGB ? targetColor.r : current.r, useRGB ? targetColor.g : current.g,
                useRGB ? targetColor.b : current.b, useAlpha ? targetColor.a : current.a));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }
}
