/*
 * Gives every corner half the shorter side, so a 100 by 40 rect gets radius 20 everywhere.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        float half = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
        return new Vector4(half, half, half, half);
    }
}
