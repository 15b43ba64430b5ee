using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gaze marker of the app part (the blue and the green bubble): while enabled, and while the
/// scene does not draw a bubble of its own, it follows the (responsive) gaze point at the size set
/// in cm on this display.
/// </summary>
public class GazeBubbleHandler : MonoBehaviour
{
    /// <summary>
    /// Shown at all; toggled by the operator shortcuts and the scenes' bubble checkboxes.
    /// </summary>
    public bool bEnabled = false;

    /// <summary>
    /// Set by SceneHandler in the scenes that draw a bubble of their own.
    /// </summary>
    public bool bSceneHasOwnGazeBubble = false;

    public bool useResponsiveGazePoint = false;

    /// <summary>
    /// Diameter of the bubble in cm on the display.
    /// </summary>
    public float sizeInCM = 2f;

    /// <summary>
    /// True once the tracker is connected and the bubble has its size.
    /// </summary>
    public bool isReady = false;

    [SerializeField] private Image bubbleImage;

    private StreamEngineDevice _streamEngineDevice;
    private RectTransform _rectTransform;

    private IEnumerator Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);

        SetSizeInCM(sizeInCM);
        isReady = true;
    }

    private void Update()
    {
        if (!isReady)
        {
            return;
        }

        Tobii_GazePoint gazePoint = useResponsiveGazePoint ? _streamEngineDevice.ResponsiveGazePoint : _streamEngineDevice.GazePoint;
        bool show = bEnabled && !bSceneHasOwnGazeBubble && gazePoint.IsValid;
        bubbleImage.enabled = show;

        if (show)
        {
            _rectTransform.position = gazePoint.ScreenPoint;
        }
    }

    /// <summary>
    /// The bubble checkbox of a scene.
    /// </summary>
    public void OnCheck(bool state)
    {
        bEnabled = state;
    }

    /// <summary>
    /// Sets the diameter in cm, converted to pixels with the display's width in cm.
    /// </summary>
    public void SetSizeInCM(float sizeCM)
    {
        sizeInCM = sizeCM;
        float displayWidthCM = _streamEngineDevice != null ? _streamEngineDevice.DisplaySizeInCM.x : 0f;
        if (_rectTransform == null || displayWidthCM <= 0f)
        {
            return;
        }

        float pixels = sizeCM / displayWidthCM * Screen.width;
        _rectTransform.sizeDelta = new Vector2(pixels, pixels);
    }
}
