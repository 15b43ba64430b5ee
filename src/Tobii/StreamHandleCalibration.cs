/*
 * Runs the tracker's own calibration calls on the shared StreamEngineDevice singleton. Start
 * fetches the singleton and waits until it is connected. StartCalibration, CollectData,
 * ComputeAndApply and StopCalibration each make one interop call and return its error code;
 * IsCalibrationStarted tells whether a started calibration still needs its stop.
 */
using System.Collections;
using Tobii.StreamEngine;
using UnityEngine;

namespace Tobii
{
    public class StreamHandleCalibration : MonoBehaviour
    {
        private StreamEngineDevice _device;

        public bool IsCalibrationStarted { get; private set; }

        IEnumerator Start()
        {
            _device = Singleton<StreamEngineDevice>.Instance;
            yield return new WaitUntil(() => _device != null && _device.IsConnected);
        }

        /// <summary>
        /// Starts a calibration of the eyes that the tracker has enabled.
        /// </summary>
        public tobii_error_t StartCalibration()
        {
            var error = Interop.tobii_get_enabled_eye(_device.Device, out tobii_enabled_eye_t enabled_eye);
            if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                error = Interop.tobii_calibration_start(_device.Device, enabled_eye);
            }
            IsCalibrationStarted = error == tobii_error_t.TOBII_ERROR_NO_ERROR;
            return Report(error, "tobii_calibration_start");
        }

        /// <summary>
        /// Collects the data of one point, normalised with 0,0 at the top left of the display.
        /// </summary>
        public tobii_error_t CollectData(Vector2 point)
        {
            return Report(Interop.tobii_calibration_collect_data_2d(_device.Device, point.x, point.y), "tobii_calibration_collect_data_2d");
        }

        public tobii_error_t ComputeAndApply()
        {
            return Report(Interop.tobii_calibration_compute_and_apply(_device.Device), "tobii_calibration_compute_and_apply");
        }

        public tobii_error_t StopCalibration()
        {
            IsCalibrationStarted = false;
            return Report(Interop.tobii_calibration_stop(_device.Device), "tobii_calibration_stop");
        }

        private static tobii_error_t Report(tobii_error_t error, string call)
        {
            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.Log("Error: " + error.ToString() + " :Interop." + call);
            }
            return error;
        }
    }
}
