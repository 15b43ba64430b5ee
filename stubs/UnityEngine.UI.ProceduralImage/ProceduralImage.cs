// Stand-in for ProceduralImage of the Procedural UI Image package: an Image whose corner radii come
// from the ProceduralImageModifier on its object, scaled down so that adjacent corners fit the rect.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        Vector4 m_Radius;

        public ProceduralImageModifier Modifier => GetComponent<ProceduralImageModifier>();

        // Corners clockwise from top-left (x top-left, y top-right, z bottom-right, w bottom-left),
        // computed by the modifier for the current rect; no modifier means square corners.
        public Vector4 radius
        {
            get
            {
                Rect r = rectTransform != null ? rectTransform.rect : Rect.zero;
                ProceduralImageModifier modifier = Modifier;
                m_Radius = FitRadius(modifier != null ? modifier.CalculateRadius(r) : Vector4.zero, r);
                return m_Radius;
            }
        }

        static Vector4 FitRadius(Vector4 v, Rect r)
        {
            v = new Vector4(Mathf.Max(v.x, 0f), Mathf.Max(v.y, 0f), Mathf.Max(v.z, 0f), Mathf.Max(v.w, 0f));
            float scale = Mathf.Min(Fit(r.width, v.x + v.y), Fit(r.width, v.z + v.w), Fit(r.height, v.x + v.w), Fit(r.height, v.y + v.z), 1f);
            return v * scale;
        }

        static float Fit(float side, float radii) => radii > 0f ? side / radii : float.PositiveInfinity;
    }
}
