/*
 * Fades a sprite's alpha and shrinks its scale along a curve, then destroys the object. Start
 * caches the sprite's original color, alpha and x scale. Update derives the alpha and scale from
 * two timers counting down from fadeTime and shrinkTime.
 */
using UnityEngine;

public class FadeAndDestroySprite : MonoBehaviour
{
    public SpriteRenderer renderer;
    Color saveColor;
    private float alpha;
    private float saveAlpha;
    public Transform mask;
    private float scale;
    private float saveScale;
    public float fadeTime = 1f;
    public float shrinkTime = 1f;
    public AnimationCurve curve;
    private float fadeTimer;
    private float shrinkTimer;

    // Start is called before the first frame update
    void Start()
    {
        fadeTimer = fadeTime;
        shrinkTimer = shrinkTime;
        alpha = saveAlpha = renderer.color.a;
        saveScale = renderer.transform.localScale.x;
        saveColor = renderer.color;
    }

    // Update is called once per frame
    void Update()
    {
        fadeTimer -= Time.deltaTime;
        alpha = ExtensionMethods.Map(fadeTimer, 0, fadeTime, 0, saveAlpha);      

        shrinkTimer -= Time.deltaTime;
        // The ratio runs from 1 toward 0 and below. With shrinkTime 1, after 0.25 s the curve is
        // read at 0.75 and scales the cached x scale on all three axes.
        float tempVal = curve.Evaluate(shrinkTimer / shrinkTime);
        scale = tempVal * saveScale;

        renderer.color = new Color(saveColor.r, saveColor.g, saveColor.b, alpha);
        renderer.transform.localScale = new Vector3(scale, scale, scale);

        if (alpha <= 0)
            Destroy(this.gameObject);
    }
}
