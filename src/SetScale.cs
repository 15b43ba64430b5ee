/*
 * Sizes this RectTransform, and the light and dark background images when set, to the physical
 * display size reported by the eye tracker at 1000 units per metre. Update waits for the device to
 * connect and applies the size once; later slider changes arrive in centimetres.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetScale : MonoBehaviour
{
    public Image BGImageLight;

    public Image BGImageDark;

    public DoubleSliderInputTextHandler doubleSliderInputTextHandler;
    StreamEngineDevice _streamEngineDevice;

    /// <summary>
    /// Ensures the device's display size is applied only once, so later slider values are not
    /// overwritten every frame.
    /// </summary>
    bool doOnce;

    const float CM_TO_METERS = 0.01f;
    const float METERS_TO_PIXELS = 1000f;

    private void Start ()
    {
        _streamEngineDevice = StreamEngineDevice.Instance;
    }

    // Update is called once per frame
    private void Update ()
    {
        if (!_streamEngineDevice.IsConnected)
        {
            return;
        }

        if (!doOnce)
        {
            Vector2 dim = _streamEngineDevice.DisplaySizeInCM * CM_TO_METERS;
            SetSizeInMeters (dim);
            doOnce = true;
        }
    }

    public void SetSizeInMeters (Vector2 sizeInMeters)
    {
        // Rounds to whole units. For example, 52.7 cm becomes 0.527 m and then 527.
        Vector2 newSizeDelta = new Vector2 (Mathf.Round (sizeInMeters.x * METERS_TO_PIXELS), Mathf.Round (sizeInMeters.y * METERS_TO_PIXELS));

        GetComponent<RectTransform> ().sizeDelta = newSizeDelta;

        if (BGImageLight != null)
        {
            BGImageLight.rectTransform.sizeDelta = newSizeDelta;
        }

        if (BGImageDark != null)
        {
            BGImageDark.rectTransform.sizeDelta = newSizeDelta;
        }
    }

    //receiving new Value as size in CM, multiply by 0.01f to get meters.
    public void OnDisplaySizeSliderChanged (Vector2 sizeInCM)
    {
        SetSizeInMeters (sizeInCM * CM_TO_METERS);
    }
}
