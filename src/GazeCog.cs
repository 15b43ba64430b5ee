/*
 * Highlights an object while it has gaze focus. GazeFocusChanged shows or hides the gimbal and
 * sets a flag, which Update uses to blend the material colour and ease the scale toward
 * scaleFactor times the starting scale.
 */
using UnityEngine;

public class GazeCog : MonoBehaviour
{
    public GameObject gimbal;
    public float scaleFactor = 1.1f;
    public float speed = 0.05f;
    public Material material;
    public Color cogColor;
    public Color cogSelectedColor;

    private bool _hasFocus = false;

    private Vector3 coreScale;
    private Vector3 refScale = Vector3.zero;

    private MeshRenderer meshRenderer;
    private float lerpTimer = 0;

    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;
        gimbal.SetActive(hasFocus);
    }

    private void Start()
    {
        coreScale = transform.localScale;
        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.material = material;
        // Reading Renderer.material returns this renderer's own material instance, so colour
        // changes do not reach other objects that share the asset.
        material = GetComponent<Renderer>().material;
    }

    private void Update()
    {
        // The timer is held between 0 and speed, so the colour blend takes speed seconds each way,
        // 0.05 s by default.
        lerpTimer += Time.deltaTime * (_hasFocus ? 1 : -1);
        if (lerpTimer < 0)
        {
            lerpTimer = 0;
        }
        if (lerpTimer > speed)
        {
            lerpTimer = speed;
        }

        float blendAmount = lerpTimer / speed;
        Color newColor = Color.Lerp(cogColor, cogSelectedColor, blendAmount);
        material.color = newColor;

        transform.localScale = Vector3.SmoothDamp(transform.localScale, _hasFocus ? coreScale * scaleFactor : coreScale, ref refScale, speed);
    }
}
