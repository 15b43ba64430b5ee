using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Regions light up when gazed upon
/// </summary>
public class RegionFocus : MonoBehaviour
{
    public float InvFocusSpeed = 5f;
    public Color FocusColor = Color.green;

    private float _focusTimer;
    private Graphic _graphic;
    private Color _originalColor;
    private Camera _camera;
    private RectTransform _rectTransform;

    public bool IsRegionFocused
    {
        get { return _focusTimer >= 1f; }
    }

    public void Reset()
    {
        _focusTimer = 0f;
    }

    /// <summary>
    /// Init
    /// </summary>
    private void Start()
    {
        _graphic = GetComponent<Graphic>();
        _originalColor = _graphic.color;
        _camera = CameraHelper.GetMainCamera();
        _rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Half the on-screen height of the rect
    /// </summary>
    /// <returns> radius in pixels</returns>
    private float CalculateRadius()
    {
        Vector3[] v = new Vector3[4];
        _rectTransform.GetWorldCorners(v);
        var bl = _camera.WorldToScreenPoint(v[0]);
        var tl = _camera.WorldToScreenPoint(v[1]);
        return Vector2.Distance(bl, tl) / 2;
    }

    /// <summary>
    /// Focus while the gaze point is within the region
    /// </summary>
    private void Update()
    {
        var gazePoint = StreamEngineDevice.Instance.GazePoint;
        if (!gazePoint.IsValid)
            return;

        var gazeScreenPoint = gazePoint.ScreenPoint;
        var regionScreenPosition = _camera.WorldToScreenPoint(transform.position);

        if (Vector2.Distance(gazeScreenPoint, regionScreenPosition) <= CalculateRadius())
        {
            _focusTimer += Time.deltaTime * (1 / InvFocusSpeed);
        }

        _focusTimer = Mathf.Clamp01(_focusTimer);

        _graphic.color = IsRegionFocused ? FocusColor : _originalColor;
    }
}
