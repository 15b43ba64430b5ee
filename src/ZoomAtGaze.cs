/*
 * Zooms and pans a UI image around the gaze point. Update turns wheel and key input into a scale
 * step clamped between 1 and 10, then Pan computes a target position from the gaze; both are
 * approached smoothly each frame. While the scale is changing, Pan applies a fixed gaze offset;
 * otherwise an ease curve weights it.
 */
using UnityEngine;

public class ZoomAtGaze : MonoBehaviour
{

    private const float _imageBoundaryDistanceX = 3800;
    private const float _imageBoundaryDistanceY = 2700;
    /// <summary>
    /// Also used as the maximum scale and as the lerp rate.
    /// </summary>
    private const float _zoomSpeed = 10;

    private KeyCode _zoomInKey = KeyCode.Z;
    private KeyCode _zoomOutKey = KeyCode.X;

    private const float _zoomOutTime = 0.5f;

    private float _scale = 1f;

    private Vector2 _position;

    private RectTransform _rect;
    private RectTransform _parentRect;

    private StreamEngineDevice _streamEngineDevice;

    private AnimationCurve _panCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private float _zoomOutTimer;

    void Start()
    {
        _rect = GetComponent<RectTransform>();
        _parentRect = transform.parent.GetComponent<RectTransform>();

        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        float scroll = Input.mouseScrollDelta.y;
        if (Input.GetKeyDown(_zoomInKey))
            scroll = 1;
        // Z adds 1 and a tap of X takes 2. Holding X past _zoomOutTime sets -10, which always
        // clamps straight back to scale 1.
        if (Input.GetKeyDown(_zoomOutKey))
            scroll = -2;
        if (Input.GetKey(_zoomOutKey))
        {
            _zoomOutTimer += Time.deltaTime;
            if (_zoomOutTimer > _zoomOutTime)
                scroll = -_zoomSpeed;
        }
        else
        {
            _zoomOutTimer = 0;
        }

        if (scroll != 0)
        {
            _scale += scroll;
            _scale = Mathf.Clamp(_scale, 1, _zoomSpeed);
            Pan(false);
        }
        else
        {
            Pan(true);
        }
        
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * _scale, Time.deltaTime * _zoomSpeed);
        _rect.anchoredPosition = Vector2.Lerp(_rect.anchoredPosition, _position, Time.deltaTime * _zoomSpeed);
    }

    private void Pan(bool panKey)
    {
        Tobii_GazePoint gazePoint = _streamEngineDevice.GazePoint;
        if (gazePoint.IsValid)
        {
            Vector2 localParentGazePosition;
            Vector2 localChildGazePosition;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRect, gazePoint.ScreenPoint, Camera.main, out localParentGazePosition) &&
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, gazePoint.ScreenPoint, Camera.main, out localChildGazePosition))
            {
                _position = -localChildGazePosition * _scale;
                if (!panKey)
                {
                    _position += localParentGazePosition * 0.75f;
                }
                else
                {
                    // Gaze at the parent centre gives a ratio of 0, a curve value of 1 and the
                    // full offset. At a corner, half the diagonal away, the ratio is 1/6 and the
                    // curve gives about 0.93.
                    float centralDistanceRatio = (localParentGazePosition.magnitude / _parentRect.rect.size.magnitude) / 3;
                    _position += localParentGazePosition * _panCurve.Evaluate(1 - Mathf.Clamp01(centralDistanceRatio));
                }
            }
        }
        // The allowed offset grows with zoom: scale 1 pins the position to the centre, while scale
        // 10 gives 0.9, so x stays within ±3420 and y within ±2430. This runs even without valid
        // gaze, re-clamping the last target.
        float maxWidth = (((_scale - 1) / _zoomSpeed));
        _position.x = Mathf.Clamp(_position.x, -maxWidth * _imageBoundaryDistanceX, maxWidth * _imageBoundaryDistanceX);
        _position.y = Mathf.Clamp(_position.y, -maxWidth * _imageBoundaryDistanceY, maxWidth * _imageBoundaryDistanceY);
    }
}
