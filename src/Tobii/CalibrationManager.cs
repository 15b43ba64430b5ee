/*
 * Calibrates the tracker through its Stream Engine calibration. Calibrate starts a calibration of
 * the enabled eyes, shows the stimulus on each calibration point in turn, collects the point's data
 * after pointDuration seconds, then computes and applies the calibration and stops it.
 * CalibrationStatus holds the outcome and ComponentStatus the tracker's answer that decided it.
 */
using System.Collections;
using Tobii.StreamEngine;
using UnityEngine;

namespace Tobii
{
    public class CalibrationManager : MonoBehaviour
    {
        public enum CalibrationState
        {
            CalibrationNotStarted,
            CalibrationInProgress,
            CalibrationSuccess,
            CalibrationFailed
        }

        [Tooltip("Access to stream engine calibration routines.")]
        public StreamHandleCalibration streamHandleCalibration;

        [SerializeField]
        [Tooltip("The point the user looks at while its data is collected.")]
        private RectTransform stimulus;

        [SerializeField]
        [Tooltip("Calibration points, normalised with 0,0 at the top left of the display.")]
        private Vector2[] calibrationPoints = { new Vector2(0.5f, 0.5f), new Vector2(0.1f, 0.1f), new Vector2(0.9f, 0.1f), new Vector2(0.1f, 0.9f), new Vector2(0.9f, 0.9f) };

        [SerializeField]
        [Tooltip("Seconds the stimulus stays on a point before its data is collected.")]
        private float pointDuration = 1f;

        public CalibrationState CalibrationStatus { get; private set; } = CalibrationState.CalibrationNotStarted;

        public tobii_error_t ComponentStatus { get; private set; } = tobii_error_t.TOBII_ERROR_NO_ERROR;

        public IEnumerator Calibrate()
        {
            CalibrationStatus = CalibrationState.CalibrationInProgress;
            ComponentStatus = streamHandleCalibration.StartCalibration();
            if (ComponentStatus == tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                stimulus.gameObject.SetActive(true);
                foreach (Vector2 point in calibrationPoints)
                {
                    // Anchors count from the bottom left, the points from the top left.
                    stimulus.anchorMin = stimulus.anchorMax = new Vector2(point.x, 1f - point.y);
                    yield return new WaitForSeconds(pointDuration);
                    // A point without eye data is left out; compute and apply tells whether the
                    // collected ones are enough.
                    streamHandleCalibration.CollectData(point);
                }
                stimulus.gameObject.SetActive(false);
                ComponentStatus = streamHandleCalibration.ComputeAndApply();
                streamHandleCalibration.StopCalibration();
            }
            CalibrationStatus = ComponentStatus == tobii_error_t.TOBII_ERROR_NO_ERROR ? CalibrationState.CalibrationSuccess : CalibrationState.CalibrationFailed;
        }
    }
}
