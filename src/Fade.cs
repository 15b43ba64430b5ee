/*
 * Eases an Image's material alpha each frame towards a target set by FadeIn: visibleAlpha when
 * true, zero when false, with fadeDuration as the SmoothDamp time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    public float fadeDuration = 0.1f;
    public float visibleAlpha = 0.09f;

    Image image;

    float targetAlpha;
    float alpha;
    /// <summary>
    /// SmoothDamp velocity kept between frames.
    /// </summary>
    float refAlpha;

    private void Start()
    {
        image = GetComponent<Image>();
        // An own copy, so the shared (default) material of the other images keeps its alpha.
        image.material = new Material(image.material);
    }

    private void OnDestroy()
    {
        if (image != null) Destroy(image.material);
    }

    private void Update()
    {
        alpha = Mathf.SmoothDamp(alpha, targetAlpha, ref refAlpha, fadeDuration);
        image.material.color = new Color(image.material.color.r, image.material.color.g, image.material.color.b, alpha);
    }

    public void FadeIn(bool state)
    {
        targetAlpha = (state) ? visibleAlpha : 0;
    }
}
