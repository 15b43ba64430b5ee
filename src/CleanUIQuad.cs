/*
 * Fades a mesh's material alpha toward 1 while it has gaze focus and toward 0.1 otherwise, keeping
 * the material's original RGB.
 */
using UnityEngine;
using Tobii.G2OM;

public class CleanUIQuad : MonoBehaviour, IGazeFocusable
{
    private bool _hasFocus = false;
    float alpha;
    Color saveColor;
    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;
    }

    private void Start()
    {
        saveColor = GetComponent<MeshRenderer>().material.color;
    }
    private float refAlpha;
    void Update()
    {
        // alpha starts at 0, so the quad fades up to 0.1 after Start, easing with a 0.1 s
        // smoothing time.
        alpha = Mathf.SmoothDamp(alpha, _hasFocus ? 1f : .1f, ref refAlpha, .1f);
        GetComponent<MeshRenderer>().material.color = new Color(saveColor.r, saveColor.g, saveColor.b, alpha);
    }
}
