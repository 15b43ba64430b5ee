/*
 * Applies one serialized radius to all four corners regardless of the rect; setting Radius marks
 * the graphic's vertices dirty.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{
    [SerializeField]
    private float radius;
    public float Radius
    {
        get { return radius; }
        set { radius = value; _Graphic.SetVerticesDirty(); }
    }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        float r = radius;
        return new Vector4(r, r, r, r);
    }
}
