/*
 * Exposes the latest two-dimensional gaze point as Data. After the shared device connects, Start
 * chooses the plain gaze subscription for "SENSE" or "NEXUS" and the gaze-point subscription
 * otherwise. Both callbacks fill Data in the same way. Update also overwrites Data every frame
 * from the device's own GazePoint, so whichever writes last wins.
 */
using System;
using System.Collections;
using Tobii.StreamEngine;
using UnityEngine;

namespace Tobii
{
    [System.Serializable]
    public struct TobiiGazePointVector2
    {
        public Vector2 Vector;
        public bool IsValid;
        public double TimestampMs;
        /// <summary>
        /// Marks "no sample" with (-1, -1) and IsValid false. Callers should check IsValid rather
        /// than the coordinates.
        /// </summary>
        public static TobiiGazePointVector2 Empty()
        {
            return new TobiiGazePointVector2 { Vector = new Vector2(-1, -1), IsValid = false, TimestampMs = 0 };
        }
    }

    public class StreamGazePoint : MonoBehaviour
    {
        /// <summary>
        /// Becomes true as soon as SubscribeToGazePoint assigns the delegate, on either device
        /// path, whatever the subscribe call returns.
        /// </summary>
        public bool IsStreaming
        {
            get { return _gazePointCallback != null; }
        }
        public TobiiGazePointVector2 Data { get; private set; }
        private const string Type = "tobii_gaze_point_callback_t";
        private StreamEngineDevice _device;
        private tobii_gaze_point_callback_t _gazePointCallback;
        private tobii_gaze_callback_t _gazeCallback;
        private bool isNexus = false;
        /// <summary>
        /// The device this component's subscription was made on; zero while it holds none.
        /// </summary>
        private IntPtr _subscribedDevice = IntPtr.Zero;

        IEnumerator Start()
        {
            _device = Singleton<StreamEngineDevice>.Instance;
            yield return new WaitUntil(() => _device != null && _device.IsConnected);
            string deviceType = new string("");
            _device.GetTobiiDeviceName(out deviceType);
            if (_device.GetTobiiDeviceName(out deviceType))
            {
                if (deviceType == "SENSE" || deviceType == "NEXUS")
                {
                    isNexus = true;
                }
            }
            StartCoroutine(this.SubscribeToGazePoint(_device));
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        /// <summary>
        /// Removes the subscription made below, so native code no longer calls this component's delegates.
        /// </summary>
        void OnDestroy()
        {
            if (_subscribedDevice == IntPtr.Zero) return;
            if (isNexus) Interop.tobii_gaze_unsubscribe(_subscribedDevice);
            else Interop.tobii_gaze_point_unsubscribe(_subscribedDevice);
        }

        IEnumerator SubscribeToGazePoint(StreamEngineDevice device)
        {
            yield return new WaitUntil(() => device.IsConnected);
            // Both delegates are stored before subscribing, so the one passed to native code stays
            // referenced whichever path is taken.
            _gazePointCallback = OnGazePointCallback;
            _gazeCallback = OnGazeCallback;
            tobii_error_t status;
            if (isNexus) //if device is nexus then subscribe to normal gaze point
            {
                status = Interop.tobii_gaze_subscribe(device.Device, _gazeCallback, IntPtr.Zero);
            }
            else // else subscribe to gaze data points only available on non nexus devices
            {
                status = Interop.tobii_gaze_point_subscribe(device.Device, _gazePointCallback, IntPtr.Zero);
            }
            
            if (status != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.LogError(string.Format("Failed to subscribe to {0}. Error {1}", Type, status));
                yield break;
            } Debug.Log("Subscribed to tobii_gaze_point_callback_t");
            _subscribedDevice = device.Device;
        }

        /// <summary>
        /// The microsecond timestamp is divided by 1000 in integer arithmetic before it becomes a
        /// double, so the fraction is dropped: 1234567 microseconds gives 1234, not 1234.567.
        /// </summary>
        void OnGazePointCallback(ref tobii_gaze_point_t gaze_point, IntPtr user_data)
        {
            Data = new TobiiGazePointVector2
            {
                IsValid = gaze_point.validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                Vector = new Vector2(gaze_point.position.x, gaze_point.position.y),
                TimestampMs = gaze_point.timestamp_us / 1000,
            };
        }
        void OnGazeCallback(ref tobii_gaze_point_t gaze_point, IntPtr user_data)
        {
            Data = new TobiiGazePointVector2
            {
                IsValid = gaze_point.validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                Vector = new Vector2(gaze_point.position.x, gaze_point.position.y),
                TimestampMs = gaze_point.timestamp_us / 1000,
            };
        }

        /// <summary>
        /// Runs every frame and replaces Data from _device.GazePoint, replacing whatever a callback
        /// wrote since the last frame. The millimetre timestamp uses the same integer division by
        /// 1000.
        /// </summary>
        void Update()
        {
            Data = new TobiiGazePointVector2
            {
                IsValid = _device.GazePoint.IsValid,
                Vector = new Vector2(_device.GazePoint.ScreenPoint.x, _device.GazePoint.ScreenPoint.y),
                TimestampMs = _device.GazePoint.Timestamp / 1000,
            };
        }
    }
}
