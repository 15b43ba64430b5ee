/*
 * Subscribes to the tracker's gaze stream once the shared device connects, and exposes the latest
 * sample as Data. Start reads the device name: "SENSE" or "NEXUS" selects the plain gaze
 * subscription, and any other name selects the full gaze-data subscription. The full stream's
 * callback copies timestamps and each eye's validity flags, positions and pupil size into a fresh
 * TobiiGazeData. OnDisable ends whichever subscription isNexus points to, clears the delegate
 * fields and resets Data. The delegates stay referenced in fields for as long as native code may
 * call them.
 */
using System;
using System.Collections;
using Tobii.StreamEngine;
using UnityEngine;

namespace Tobii
{
    /// <summary>
    /// One gaze sample for both eyes. The timestamps are the tracker's microsecond values, copied
    /// without conversion.
    /// </summary>
    [System.Serializable]
    public class TobiiGazeData
    {
        public long SystemTimestamp;
        public long DeviceTimestamp;
        public TobiiGazePerEyeData Left;
        public TobiiGazePerEyeData Right;
    }

    public class StreamGazeData : MonoBehaviour
    {
        /// <summary>
        /// Each sample replaces the whole object instead of changing fields in place. A reader
        /// holding the old reference therefore never sees a half-updated mix of two samples.
        /// </summary>
        public TobiiGazeData Data { get; private set; } = new TobiiGazeData();
        private const string Type = "tobii_gaze_data_callback_t";
        private StreamEngineDevice _device;
        private tobii_gaze_data_callback_t _gazeDataCallback;
        private tobii_gaze_callback_t _gazeCallback;
        /// <summary>
        /// Set once in Start. OnDisable reads it to pick the unsubscribe call that matches the
        /// subscription that was made.
        /// </summary>
        private bool isNexus = false;

        /// <summary>
        /// Reflects only the full gaze-data subscription. On the SENSE/NEXUS path,
        /// _gazeDataCallback is never assigned, so this stays false.
        /// </summary>
        public bool IsStreaming
        {
            get { return _gazeDataCallback != null; }
        }

        IEnumerator Start()
        {
            _device = Singleton<StreamEngineDevice>.Instance;
            yield return new WaitUntil(() => _device != null && _device.IsConnected);
            string deviceType = new string("");
            _device.GetTobiiDeviceName(out deviceType);
            // isNexus is set only when the name lookup succeeds and matches. A failed lookup
            // leaves it false, and the full gaze-data path is taken.
            if (_device.GetTobiiDeviceName(out deviceType))
            {
                if (deviceType == "SENSE" || deviceType == "NEXUS")
                {
                    isNexus = true;
                }
            }
            if (!isNexus) //if is not nexus device
            {
                StartCoroutine(this.SubscribeToGazeData(_device));
            }
            else
            {
                StartCoroutine(this.SubscribeToGaze(_device));
            }
        }

        void OnDisable()
        {
            // Unsubscribes only when a delegate is still stored and the device is connected. A
            // failed subscribe has already cleared its delegate, so no unsubscribe call is made
            // for it.
            if ((_gazeDataCallback != null || _gazeCallback != null) && _device.IsConnected)
            {
                Debug.Log("Unsubscribing to " + Type);
                tobii_error_t status;
                if (isNexus) //if device is nexus
                {
                    status = Interop.tobii_gaze_unsubscribe(_device.Device);
                }
                else
                {
                    status = Interop.tobii_gaze_data_unsubscribe(_device.Device);
                }
                if (status != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    // A failed unsubscribe is only logged as a warning, and the cleanup below
                    // still runs.
                    Debug.LogWarning(string.Format("Failed to unsubscribe to {0}. Error {1}", Type, status));
                }
            }

            // These resets run unconditionally, so after disabling, IsStreaming is false and Data
            // holds an empty sample.
            _gazeCallback = null;
            _gazeDataCallback = null;
            _device = null;
            Data = new TobiiGazeData();
        }

        /// <summary>
        /// Waits for the connection again before subscribing. If the subscribe fails, the delegate
        /// is cleared, so IsStreaming stays false and OnDisable skips the unsubscribe.
        /// </summary>
        IEnumerator SubscribeToGazeData(StreamEngineDevice device)
        {
            yield return new WaitUntil(() => device.IsConnected);
            _gazeDataCallback = OnGazeDataCallback;
            var status = Interop.tobii_gaze_data_subscribe(device.Device, _gazeDataCallback, IntPtr.Zero);

            if (status != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                _gazeDataCallback = null;
                Debug.LogError(string.Format("Failed to subscribe to {0}. Error {1}", Type, status));
                yield break;
            } Debug.Log("Subscribed to tobii_gaze_data_callback_t");
        }

        /// <summary>
        /// Subscribes to the plain gaze stream. OnGazeCallback has an empty body, so on this path
        /// Data keeps the empty TobiiGazeData it started with.
        /// </summary>
        IEnumerator SubscribeToGaze(StreamEngineDevice device)
        {
            yield return new WaitUntil(() => device.IsConnected);
            _gazeCallback = OnGazeCallback;
            var status = Interop.tobii_gaze_subscribe(device.Device, _gazeCallback, IntPtr.Zero);

            if (status != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                _gazeCallback = null;
                Debug.LogError(string.Format("Failed to subscribe to {0}. Error {1}", Type, status));
                yield break;
            } Debug.Log("Subscribed to tobii_gaze_data_callback_t");
        }

        void OnGazeCallback(ref tobii_gaze_point_t data, IntPtr user_data)
        {
        }

        /// <summary>
        /// Runs once per tracker sample. Each validity flag is true only when the tracker reports
        /// TOBII_VALIDITY_VALID for it. All positions are copied as they arrive, in the tracker's
        /// millimetre space, with no x flip or scaling; the extension methods perform that
        /// conversion. Both eyes are filled from matching fields of the same sample.
        /// </summary>
        void OnGazeDataCallback(ref tobii_gaze_data_t data, IntPtr user_data)
        {

            Data = new TobiiGazeData
            {
                SystemTimestamp = data.timestamp_system_us,
                DeviceTimestamp = data.timestamp_tracker_us,
                Left = new TobiiGazePerEyeData
                {
                    GazeOriginValid = data.left.gaze_origin_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    GazeOrigin = new Vector3(data.left.gaze_origin_from_eye_tracker_mm_xyz.x, data.left.gaze_origin_from_eye_tracker_mm_xyz.y, data.left.gaze_origin_from_eye_tracker_mm_xyz.z),
                    EyePositionNormalizedValid = data.left.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    EyePositionNormalized = new Vector3(data.left.eye_position_in_track_box_normalized_xyz.x, data.left.eye_position_in_track_box_normalized_xyz.y, data.left.eye_position_in_track_box_normalized_xyz.z),
                    GazeValid = data.left.gaze_point_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    Gaze = new Vector3(data.left.gaze_point_from_eye_tracker_mm_xyz.x, data.left.gaze_point_from_eye_tracker_mm_xyz.y, data.left.gaze_point_from_eye_tracker_mm_xyz.z),
                    GazeOnDisplayNormalized = new Vector2(data.left.gaze_point_on_display_normalized_xy.x, data.left.gaze_point_on_display_normalized_xy.y),
                    EyeBallCenterValid = data.left.eyeball_center_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    EyeBallCenter = new Vector3(data.left.eyeball_center_from_eye_tracker_mm_xyz.x, data.left.eyeball_center_from_eye_tracker_mm_xyz.y, data.left.eyeball_center_from_eye_tracker_mm_xyz.z),
                    PupilDiameterValid = data.left.pupil_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    PupilDiameter = data.left.pupil_diameter_mm
                },
                Right = new TobiiGazePerEyeData
                {
                    GazeOriginValid = data.right.gaze_origin_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    GazeOrigin = new Vector3(data.right.gaze_origin_from_eye_tracker_mm_xyz.x, data.right.gaze_origin_from_eye_tracker_mm_xyz.y, data.right.gaze_origin_from_eye_tracker_mm_xyz.z),
                    EyePositionNormalizedValid = data.right.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    EyePositionNormalized = new Vector3(data.right.eye_position_in_track_box_normalized_xyz.x, data.right.eye_position_in_track_box_normalized_xyz.y, data.right.eye_position_in_track_box_normalized_xyz.z),
                    GazeValid = data.right.gaze_point_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    Gaze = new Vector3(data.right.gaze_point_from_eye_tracker_mm_xyz.x, data.right.gaze_point_from_eye_tracker_mm_xyz.y, data.right.gaze_point_from_eye_tracker_mm_xyz.z),
                    GazeOnDisplayNormalized = new Vector2(data.right.gaze_point_on_display_normalized_xy.x, data.right.gaze_point_on_display_normalized_xy.y),
                    EyeBallCenterValid = data.right.eyeball_center_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    EyeBallCenter = new Vector3(data.right.eyeball_center_from_eye_tracker_mm_xyz.x, data.right.eyeball_center_from_eye_tracker_mm_xyz.y, data.right.eyeball_center_from_eye_tracker_mm_xyz.z),
                    PupilDiameterValid = data.right.pupil_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                    PupilDiameter = data.right.pupil_diameter_mm
                },
            };
        }
    }
}
