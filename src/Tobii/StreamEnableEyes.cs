/*
 * Reads and sets which eye the tracker uses, on the shared StreamEngineDevice singleton. Start
 * fetches the singleton and waits until it is connected. SetEnabledEye and GetEnabledEye each
 * check the connection, make one interop call and report success as a bool. On failure they store
 * a short message in lastError. ReferenceBool holds a bool inside an object, so it can be shared
 * by reference and compared by value.
 */
using System.Collections;
using Tobii.StreamEngine;
using UnityEngine;


namespace Tobii
{
    /// <summary>
    /// A bool wrapped in a class. The implicit conversion creates a new instance for every bool
    /// assigned, while ==, != and Equals compare only Value. As a result, two separate instances
    /// that both hold true count as equal.
    /// </summary>
    public class ReferenceBool
    {
        public bool Value { get; set; }

        public ReferenceBool(bool value)
        {
            Value = value;
        }

        public static implicit operator ReferenceBool(bool val)
        {
            return new ReferenceBool(val);
        }

        public static bool operator ==(ReferenceBool rb1, ReferenceBool rb2)
        {
            if (rb1 is null || rb2 is null) return rb1 is null && rb2 is null;
            return rb1.Value == rb2.Value;
        }

        public static bool operator !=(ReferenceBool rb1, ReferenceBool rb2)
        {
            return !(rb1 == rb2);
        }

        public override bool Equals(object other)
        {
            return other is ReferenceBool rb && Value == rb.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }

    public class StreamEnableEyes : MonoBehaviour
    {
        private StreamEngineDevice _device;

        /// <summary>
        /// Holds the reason for the most recent failed call and is overwritten by each later
        /// failure. A successful call does not clear it.
        /// </summary>
        private string _lastError;

        public string lastError
        {
            get { return _lastError; }
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine. The set and get methods read _device, so
        /// they must not be called before this has assigned it.
        /// </summary>
        IEnumerator Start()
        {
            _device = Singleton<StreamEngineDevice>.Instance;
            yield return new WaitUntil(() => _device != null && _device.IsConnected);
        }

        /// <summary>
        /// Returns true only when tobii_set_enabled_eye reports TOBII_ERROR_NO_ERROR. A
        /// disconnected device or an interop error returns false and leaves the reason in
        /// lastError.
        /// </summary>
        public bool SetEnabledEye(tobii_enabled_eye_t enabled_eye)
        {
            if (!_device.IsConnected)
            {
                Debug.Log("Error: this.IsConnected == false" + _device);
                _lastError = "No stream engine.";
                return false;
            }
            var error = tobii_error_t.TOBII_ERROR_NO_ERROR;
            Debug.Log("Setting which eye to use");
            error = Interop.tobii_set_enabled_eye(_device.Device, enabled_eye);

            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.Log("Error: " + error.ToString() + " :Interop.tobii_set_enabled_eye(_device.DeviceContext, enabled_eye)");
                _lastError = "Error: " + error.ToString();
                return false;
            }
            return true;
        }

        public bool GetEnabledEye(out tobii_enabled_eye_t enabled_eye)
        {
            if (!_device.IsConnected)
            {
                Debug.Log("Error: this.IsConnected == false" + _device);
                _lastError = "No stream engine.";
                // On every failure path, enabled_eye is set to TOBII_ENABLED_EYE_BOTH. This means
                // callers always receive a defined value, even when the method returns false.
                enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH;
                return false;
            }
            var error = tobii_error_t.TOBII_ERROR_NO_ERROR;
            error = Interop.tobii_get_enabled_eye(_device.Device, out enabled_eye);

            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.Log("Error: " + error.ToString() + " :Interop.tobii_get_enabled_eye(_device.DeviceContext, out enabled_eye)");
                _lastError = "Error: " + error.ToString();
                enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH;
                return false;
            }
            return true;
        }
    }
}
