/*
 * Rounds the two corners beside the chosen edge and leaves the other two square, using one
 * serialized radius and one serialized edge choice.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
/// <summary>
/// Rounds one edge of the image. In other words, the corners near the edge will be rounded.
/// </summary>
[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{
    public enum ProceduralImageEdge
    {
        Top, Bottom, Left, Right
    }

    [SerializeField]
    private float radius;
    [SerializeField]
    private ProceduralImageEdge side;

    public float Radius
    {
        get { return radius; }
        set { radius = value; _Graphic.SetVerticesDirty(); }
    }

    public ProceduralImageEdge Side
    {
        get
        {
            return side;
        }
        set
        {
            side = value;
            _Graphic.SetVerticesDirty();
        }
    }

    /// <summary>
    /// The pairings imply the components run clockwise from top-left: x top-left, y top-right, z
    /// bottom-right, w bottom-left. For example, Right with radius 8 gives (0, 8, 8, 0), so only
    /// the top-right and bottom-right corners round.
    /// </summary>
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        switch (side)
        {
            case ProceduralImageEdge.Top:
                return new Vector4(radius, radius, 0, 0);
            case ProceduralImageEdge.Right:
                return new Vector4(0, radius, radius, 0);
            case ProceduralImageEdge.Bottom:
                return new Vector4(0, 0, radius, radius);
            case ProceduralImageEdge.Left:
                return new Vector4(radius, 0, 0, radius);
            default:
                return new Vector4(0, 0, 0, 0);
        }
    }
}
