/*
 * Fades one of four thumbnails in and the others out. Each OnButton handler clears every target
 * alpha and sets its own to 1. Update eases each group's alpha toward its target with SmoothDamp
 * and shrinks the image by (1 - alpha)/10 on each axis from the saved scale.
 */
using UnityEngine;

public class ThumbnailHandler : MonoBehaviour
{
    [SerializeField]
    AnimationCurve fadeInCurve;

    [SerializeField]
    AnimationCurve fadeOutCurve;

    [SerializeField]
    CanvasGroup imageOne;

    [SerializeField]
    CanvasGroup imageTwo;

    [SerializeField]
    CanvasGroup imageThree;

    [SerializeField]
    CanvasGroup imageFour;

    /// <summary>
    /// Each group of three holds the target alpha, the SmoothDamp velocity and the current alpha
    /// for one image.
    /// </summary>
    float targetAlphaOne;
    float refAlphaOne;
    float smoothedAlphaOne;

    float targetAlphaTwo;
    float refAlphaTwo;
    float smoothedAlphaTwo;

    float targetAlphaThree;
    float refAlphaThree;
    float smoothedAlphaThree;

    float targetAlphaFour;
    float refAlphaFour;
    float smoothedAlphaFour;

    /// <summary>
    /// Smooth time in seconds shared by all four fades.
    /// </summary>
    float smoothing = 0.05f;

    Vector3 _savedScale;

    private void Start ()
    {
        // All four images use imageOne's starting scale as their full size.
        _savedScale = imageOne.transform.localScale;
    }

    private void Update ()
    {
        smoothedAlphaOne = Mathf.SmoothDamp (smoothedAlphaOne, targetAlphaOne, ref refAlphaOne, smoothing);
        imageOne.alpha = smoothedAlphaOne;
        // For example, an alpha of 0.5 reduces each axis by 0.05, so a scale of 1 becomes 0.95; a
        // fully hidden image sits 0.1 smaller.
        imageOne.transform.localScale = _savedScale - new Vector3 ((1.0f - smoothedAlphaOne) / 10.0f, (1.0f - smoothedAlphaOne) / 10.0f, (1.0f - smoothedAlphaOne) / 10.0f);

        smoothedAlphaTwo = Mathf.SmoothDamp (smoothedAlphaTwo, targetAlphaTwo, ref refAlphaTwo, smoothing);
        imageTwo.alpha = smoothedAlphaTwo;
        imageTwo.transform.localScale = _savedScale - new Vector3 ((1.0f - smoothedAlphaTwo) / 10.0f, (1.0f - smoothedAlphaTwo) / 10.0f, (1.0f - smoothedAlphaTwo) / 10.0f);

        smoothedAlphaThree = Mathf.SmoothDamp (smoothedAlphaThree, targetAlphaThree, ref refAlphaThree, smoothing);
        imageThree.alpha = smoothedAlphaThree;
        imageThree.transform.localScale = _savedScale - new Vector3 ((1.0f - smoothedAlphaThree) / 10.0f, (1.0f - smoothedAlphaThree) / 10.0f, (1.0f - smoothedAlphaThree) / 10.0f);

        smoothedAlphaFour = Mathf.SmoothDamp (smoothedAlphaFour, targetAlphaFour, ref refAlphaFour, smoothing);
        imageFour.alpha = smoothedAlphaFour;
        imageFour.transform.localScale = _savedScale - new Vector3 ((1.0f - smoothedAlphaFour) / 10.0f, (1.0f - smoothedAlphaFour) / 10.0f, (1.0f - smoothedAlphaFour) / 10.0f);
    }

    /// <summary>
    /// hasFocus is not read, so any call selects this image.
    /// </summary>
    public void OnButtonOne (bool hasFocus)
    {
        Debug.Log ("ONBURTTONONE");
        // Clearing first leaves at most one target at 1.
        ClearAll ();
        targetAlphaOne = 1.0f;
    }

    public void OnButtonTwo (bool hasFocus)
    {
        ClearAll ();
        targetAlphaTwo = 1.0f;
    }

    public void OnButtonThree (bool hasFocus)
    {
        ClearAll ();
        targetAlphaThree = 1.0f;
    }

    public void OnButtonFour (bool hasFocus)
    {
        ClearAll ();
        targetAlphaFour = 1.0f;
    }

    void ClearAll ()
    {
        Debug.Log ("ThumbnailHandler_ClearAll");
        targetAlphaOne = 0.0f;
        targetAlphaTwo = 0.0f;
        targetAlphaThree = 0.0f;
        targetAlphaFour = 0.0f;
    }
}
