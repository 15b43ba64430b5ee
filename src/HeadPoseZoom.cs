/*
 * Zooms and pans a UI image from tracker input. The smoothed depth of the head or gaze origin sets
 * a target zoom from 1 to 10, and the oldest gaze point from the last 0.6 s sets a target offset.
 * Update works out both targets, using Pan for the offset, and then eases the scale and anchored
 * position toward them. Start must run first, because it caches the rect transforms and the
 * device.
 */
using System.Collections.Generic;
using System.Linq;
using Tobii.G2OM;
using UnityEngine;

public class HeadPoseZoom : MonoBehaviour
{
    private const float _zScaleFactor = 250f;
    private const int _maxScaleLevel = 10;

    private const float _zoomSensitivity = 0.35f;
    private const float _zoomSpeed = 10f;
    private const float _imageBoundaryDistanceX = 3800;
    private const float _imageBoundaryDistanceY = 2700;
    private const bool _limitZoomLevels = false;

    private float _scale = 1;
    private Vector2 _position;
    private float _referenceZ = 650;
    private RectTransform _rect;
    private RectTransform _parentRect;
    private StreamEngineDevice _streamEngineDevice;
    public bool useGazeOrigin;

    private AnimationCurve _panCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    private MovingAverage _averageZ = new MovingAverage(16);
    private List<TimeStampedPoint> _timestampedPoints = new List<TimeStampedPoint>();
    private float _windowSize = 0.6f;

    private void Start()
    {
        _rect = GetComponent<RectTransform>();
        _parentRect = transform.parent.GetComponent<RectTransform>();
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
    }

    private void Update()
    {
        Tobii_GazeOrigin gazeOrigin = _streamEngineDevice.GazeOrigin;
        Tobii_HeadPose headPose = _streamEngineDevice.HeadPose;
        bool isValid = useGazeOrigin ? gazeOrigin.IsValid : headPose.IsValid;

        _averageZ.ComputeAverage(useGazeOrigin ? gazeOrigin.Center.z : headPose.Position.z);
        // Leaning in past 650 raises the zoom. An average of 600 gives 0.2, and times 10 that is
        // 2. An average of 700 gives -2, which the clamp below turns into 1.
        float scale = (_averageZ.Average - _referenceZ) / _zScaleFactor * -1 + 0;
        float targetScale = isValid ? scale * _zoomSpeed : _scale;
        AddPoint(ref _timestampedPoints, _streamEngineDevice.GazePoint, Time.time, _windowSize);
        // Invalid input leaves the target at the current zoom. Changes of 0.35 or less are
        // ignored, so jitter does not move the target.
        if (Mathf.Abs(targetScale - _scale) > _zoomSensitivity)
        {
            _scale = targetScale;
            _scale = Mathf.Clamp(_scale, 1f, _zoomSpeed);
        }

        Pan(true);

        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * _scale, Time.deltaTime * _zoomSpeed);
        _rect.anchoredPosition = Vector2.Lerp(_rect.anchoredPosition, _position, Time.deltaTime * _zoomSpeed);
    }

    private void Pan(bool panKey)
    {
        if (First(_timestampedPoints, out var point) && RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRect, point, Camera.main, out var localPoint) && RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, point, Camera.main, out var localPoint2))
        {
            // Minus the gazed image point times the zoom brings that point to the parent's origin.
            // The parent-space offset added next moves it back toward where the viewer looks.
            _position = -localPoint2 * _scale;
            if (!panKey)
            {
                _position += localPoint * 0.75f;
            }
            else
            {
                // At half a parent diagonal from the origin, x ≈ 0.167 and the curve gives about
                // 0.93. Gaze farther out gets a smaller offset.
                float x = localPoint.magnitude / _parentRect.rect.size.magnitude / 3;
                _position += localPoint * _panCurve.Evaluate(1f - Mathf.Clamp01(x));
            }
        }

        // At zoom 1 the limit is 0, which pins the image in place. At zoom 10 it is 0.9, which
        // allows ±3420 in X and ±2430 in Y.
        float panLimit = (_scale - 1f) / _zoomSpeed;
        _position.x = Mathf.Clamp(_position.x, (0 - panLimit) * _imageBoundaryDistanceX, panLimit * _imageBoundaryDistanceX);
        _position.y = Mathf.Clamp(_position.y, (0 - panLimit) * _imageBoundaryDistanceY, panLimit * _imageBoundaryDistanceY);
    }

    private static void AddPoint(ref List<TimeStampedPoint> list, Tobii_GazePoint gazePoint, float time, float windowSize)
    {
        if (gazePoint.IsValid)
        {
            list.Add(new TimeStampedPoint
            {
                Timestamp = time,
                Point = gazePoint.ScreenPoint
            });
            // The list is replaced by a filtered copy, which is why it is passed by ref. It is
            // pruned only when a valid point arrives.
            list = list.Where((TimeStampedPoint tp) => time - tp.Timestamp < windowSize).ToList();
        }
    }

    private static bool First(List<TimeStampedPoint> list, out Vector2 point)
    {
        point = Vector2.zero;
        if (list.Count == 0)
        {
            return false;
        }

        point = list.First().Point;
        return true;
    }

    private struct TimeStampedPoint
    {
        public float Timestamp;

        public Vector2 Point;
    }
}
