// Stand-in for the Tobii Stream Engine client API: a simulated device, no hardware.
using System;
using System.Collections.Generic;

namespace Tobii.StreamEngine
{
    public static partial class Interop
    {
        public enum tobii_field_of_use_t { TOBII_FIELD_OF_USE_INTERACTIVE = 1, TOBII_FIELD_OF_USE_STORE = 2 }

        const tobii_error_t Ok = tobii_error_t.TOBII_ERROR_NO_ERROR, BadParameter = tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;

        public static tobii_error_t tobii_api_create(out IntPtr api, tobii_custom_log_t custom_log)
        {
            api = SimulatedDevice.CreateApi(custom_log);
            return Ok;
        }

        public static tobii_error_t tobii_api_destroy(IntPtr api) => SimulatedDevice.DestroyApi(api) ? Ok : BadParameter;

        public static tobii_error_t tobii_enumerate_local_device_urls(IntPtr api, out List<string> device_urls)
        {
            bool known = SimulatedDevice.IsApi(api);
            device_urls = known ? SimulatedDevice.ListedUrls() : new List<string>();
            return known ? Ok : BadParameter;
        }

        public static tobii_error_t tobii_device_create(IntPtr api, string url, tobii_field_of_use_t field_of_use, out IntPtr device)
            => SimulatedDevice.Create(api, url, null, null, out device);

        /// <summary>Every licence key is refused (one validation result per key); the device is created all the same.</summary>
        public static tobii_error_t tobii_device_create_ex(IntPtr api, string url, tobii_field_of_use_t field_of_use,
            string[] license_keys, List<tobii_license_validation_result_t> validation_results, out IntPtr device)
            => SimulatedDevice.Create(api, url, license_keys, validation_results, out device);

        public static tobii_error_t tobii_device_reconnect(IntPtr device) => SimulatedDevice.Find(device)?.Reconnect() ?? BadParameter;

        public static tobii_error_t tobii_device_destroy(IntPtr device) => SimulatedDevice.Destroy(device);

        public static tobii_error_t tobii_device_process_callbacks(IntPtr device) => SimulatedDevice.Find(device)?.ProcessCallbacks() ?? BadParameter;

        public static tobii_error_t tobii_update_timesync(IntPtr device) => SimulatedDevice.Find(device)?.TimeSync() ?? BadParameter;

        public static tobii_error_t tobii_get_device_name(IntPtr device, out string device_name)
        {
            device_name = null;
            var d = SimulatedDevice.Find(device);
            if (d == null) return BadParameter;
            lock (d) device_name = d.Name;
            return Ok;
        }

        public static tobii_error_t tobii_get_device_info(IntPtr device, ref tobii_device_info_t device_info)
        {
            if (SimulatedDevice.Find(device) == null) return BadParameter;
            // The same fixed strings come back for every known handle, whatever URL the device was
            // created with; the real Stream Engine fills this struct from the connected tracker.
            device_info = new tobii_device_info_t
            {
                serial_number = "SIM-0001",
                model = "Simulated tracker",
                generation = "SIM",
                firmware_version = "1.0.0",
                integration_id = "",
                hw_calibration_version = "",
                hw_calibration_date = "",
                lot_id = "",
                integration_type = "simulated",
                runtime_build_version = "1.0.0",
            };
            return Ok;
        }

        internal static tobii_error_t Subscribe(IntPtr device, Delegate callback, IntPtr user_data)
            => SimulatedDevice.Find(device)?.Subscribe(callback, user_data) ?? BadParameter;

        internal static tobii_error_t Unsubscribe<T>(IntPtr device) where T : Delegate
            => SimulatedDevice.Find(device)?.Unsubscribe<T>() ?? BadParameter;

        public static tobii_error_t tobii_gaze_point_subscribe(IntPtr device, tobii_gaze_point_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_gaze_point_unsubscribe(IntPtr device) => Unsubscribe<tobii_gaze_point_callback_t>(device);

        public static tobii_error_t tobii_gaze_subscribe(IntPtr device, tobii_gaze_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_gaze_unsubscribe(IntPtr device) => Unsubscribe<tobii_gaze_callback_t>(device);

        public static tobii_error_t tobii_gaze_data_subscribe(IntPtr device, tobii_gaze_data_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_gaze_data_unsubscribe(IntPtr device) => Unsubscribe<tobii_gaze_data_callback_t>(device);

        public static tobii_error_t tobii_responsive_gaze_point_subscribe(IntPtr device, tobii_responsive_gaze_point_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_responsive_gaze_point_unsubscribe(IntPtr device) => Unsubscribe<tobii_responsive_gaze_point_callback_t>(device);

        public static tobii_error_t tobii_head_pose_subscribe(IntPtr device, tobii_head_pose_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_head_pose_unsubscribe(IntPtr device) => Unsubscribe<tobii_head_pose_callback_t>(device);

        public static tobii_error_t tobii_gaze_origin_subscribe(IntPtr device, tobii_gaze_origin_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_gaze_origin_unsubscribe(IntPtr device) => Unsubscribe<tobii_gaze_origin_callback_t>(device);

        public static tobii_error_t tobii_user_presence_subscribe(IntPtr device, tobii_user_presence_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_user_presence_unsubscribe(IntPtr device) => Unsubscribe<tobii_user_presence_callback_t>(device);

        public static tobii_error_t tobii_eye_position_normalized_subscribe(IntPtr device, tobii_eye_position_normalized_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_eye_position_normalized_unsubscribe(IntPtr device) => Unsubscribe<tobii_eye_position_normalized_callback_t>(device);

        public static tobii_error_t tobii_user_position_guide_subscribe(IntPtr device, tobii_user_position_guide_callback_t callback, IntPtr user_data) => Subscribe(device, callback, user_data);
        public static tobii_error_t tobii_user_position_guide_unsubscribe(IntPtr device) => Unsubscribe<tobii_user_position_guide_callback_t>(device);

        public static tobii_error_t tobii_get_display_area(IntPtr device, out tobii_display_area_t display_area)
        {
            display_area = default;
            var d = SimulatedDevice.Find(device);
            if (d == null) return BadParameter;
            lock (d) display_area = d.DisplayArea;
            return Ok;
        }

        public static tobii_error_t tobii_set_display_area(IntPtr device, ref tobii_display_area_t display_area)
        {
            var d = SimulatedDevice.Find(device);
            if (d == null || !SimulatedDevice.IsUsable(display_area)) return BadParameter;
            lock (d) d.DisplayArea = display_area;
            return Ok;
        }

        public static tobii_error_t tobii_get_geometry_mounting(IntPtr device, out tobii_geometry_mounting_t geometry)
        {
            bool known = SimulatedDevice.Find(device) != null;
            // One mounting shared by all devices is returned for any known handle; the real Stream
            // Engine reads the mounting stored on the connected tracker.
            geometry = known ? SimulatedDevice.Mounting : default;
            return known ? Ok : BadParameter;
        }

        /// <summary>
        /// Display area of a width_mm x height_mm display whose centre is offset_x_mm to the right of the
        /// tracker, standing on a tracker mounted as given: top left, top right and bottom left corners in
        /// the tracker's coordinates.
        /// </summary>
        public static tobii_error_t tobii_calculate_display_area_basic(IntPtr api, float width_mm, float height_mm, float offset_x_mm,
            ref tobii_geometry_mounting_t geometry_mounting, out tobii_display_area_t display_area)
        {
            display_area = default;
            if (api == IntPtr.Zero || !(width_mm > 0) || !(height_mm > 0) || !float.IsFinite(offset_x_mm)) return BadParameter;
            display_area = SimulatedDevice.CalculateDisplayArea(width_mm, height_mm, offset_x_mm, geometry_mounting);
            return Ok;
        }

        public static tobii_error_t tobii_get_enabled_eye(IntPtr device, out tobii_enabled_eye_t enabled_eye)
        {
            enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH;
            var d = SimulatedDevice.Find(device);
            if (d == null) return BadParameter;
            lock (d) enabled_eye = d.EnabledEye;
            return Ok;
        }

        public static tobii_error_t tobii_set_enabled_eye(IntPtr device, tobii_enabled_eye_t enabled_eye)
        {
            var d = SimulatedDevice.Find(device);
            if (d == null || !Enum.IsDefined(enabled_eye)) return BadParameter;
            lock (d) d.EnabledEye = enabled_eye;
            return Ok;
        }
    }

    /// <summary>The partner streams: absolute eye openness is simulated; the simulated tracker has no camera image.</summary>
    public static class PartnerInterop
    {
        public static tobii_error_t tobii_absolute_eye_openness_subscribe(IntPtr device, tobii_absolut_eye_openness_callback_t callback, IntPtr user_data)
            => Interop.Subscribe(device, callback, user_data);

        public static tobii_error_t tobii_absolute_eye_openness_unsubscribe(IntPtr device) => Interop.Unsubscribe<tobii_absolut_eye_openness_callback_t>(device);

        public static tobii_error_t tobii_primary_camera_image_subscribe(IntPtr device, tobii_primary_camera_image_callback_t callback, IntPtr user_data)
            => SimulatedDevice.Find(device) != null ? tobii_error_t.TOBII_ERROR_NOT_SUPPORTED : tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;

        public static tobii_error_t tobii_primary_camera_image_unsubscribe(IntPtr device) => Interop.Unsubscribe<tobii_primary_camera_image_callback_t>(device);
    }
}
