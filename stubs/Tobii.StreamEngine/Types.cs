// Stand-in for the Tobii Stream Engine client API's data types: enums, structs and callback delegates.
using System;

namespace Tobii.StreamEngine
{
    public enum tobii_error_t
    {
        TOBII_ERROR_NO_ERROR,
        TOBII_ERROR_INTERNAL,
        TOBII_ERROR_INSUFFICIENT_LICENSE,
        TOBII_ERROR_NOT_SUPPORTED,
        TOBII_ERROR_NOT_AVAILABLE,
        TOBII_ERROR_CONNECTION_FAILED,
        TOBII_ERROR_TIMED_OUT,
        TOBII_ERROR_ALLOCATION_FAILED,
        TOBII_ERROR_INVALID_PARAMETER,
        TOBII_ERROR_CALIBRATION_ALREADY_STARTED,
        TOBII_ERROR_CALIBRATION_NOT_STARTED,
        TOBII_ERROR_ALREADY_SUBSCRIBED,
        TOBII_ERROR_NOT_SUBSCRIBED,
        TOBII_ERROR_OPERATION_FAILED,
        TOBII_ERROR_CONFLICTING_API_INSTANCES,
        TOBII_ERROR_CALIBRATION_BUSY,
        TOBII_ERROR_CALLBACK_IN_PROGRESS,
        TOBII_ERROR_TOO_MANY_SUBSCRIBERS,
        TOBII_ERROR_CONNECTION_FAILED_DRIVER,
        TOBII_ERROR_UNAUTHORIZED,
        TOBII_ERROR_FIRMWARE_UPGRADE_IN_PROGRESS,
        TOBII_ERROR_INCOMPATIBLE_API_VERSION,
    }

    public enum tobii_validity_t { TOBII_VALIDITY_INVALID, TOBII_VALIDITY_VALID }

    public enum tobii_user_presence_status_t
    {
        TOBII_USER_PRESENCE_STATUS_UNKNOWN,
        TOBII_USER_PRESENCE_STATUS_AWAY,
        TOBII_USER_PRESENCE_STATUS_PRESENT,
    }

    public enum tobii_enabled_eye_t { TOBII_ENABLED_EYE_LEFT, TOBII_ENABLED_EYE_RIGHT, TOBII_ENABLED_EYE_BOTH }

    public enum tobii_license_validation_result_t
    {
        TOBII_LICENSE_VALIDATION_RESULT_OK,
        TOBII_LICENSE_VALIDATION_RESULT_TAMPERED,
        TOBII_LICENSE_VALIDATION_RESULT_INVALID_APPLICATION_SIGNATURE,
        TOBII_LICENSE_VALIDATION_RESULT_NONSIGNED_APPLICATION,
        TOBII_LICENSE_VALIDATION_RESULT_EXPIRED,
        TOBII_LICENSE_VALIDATION_RESULT_PREMATURE,
        TOBII_LICENSE_VALIDATION_RESULT_INVALID_PROCESS_NAME,
        TOBII_LICENSE_VALIDATION_RESULT_INVALID_SERIAL_NUMBER,
        TOBII_LICENSE_VALIDATION_RESULT_INVALID_MODEL,
    }

    public enum tobii_log_level_t { TOBII_LOG_LEVEL_ERROR, TOBII_LOG_LEVEL_WARN, TOBII_LOG_LEVEL_INFO, TOBII_LOG_LEVEL_DEBUG, TOBII_LOG_LEVEL_TRACE }

    public delegate void tobii_log_func_t(IntPtr log_context, tobii_log_level_t level, string text);

    /// <summary>Optional logger given to tobii_api_create.</summary>
    public class tobii_custom_log_t
    {
        public IntPtr log_context;
        public tobii_log_func_t log_func;
    }

    public struct TobiiVector2 { public float x, y; }

    public struct TobiiVector3 { public float x, y, z; }

    public struct tobii_gaze_point_t
    {
        public long timestamp_us;
        public tobii_validity_t validity;
        /// <summary>Normalised to the display area, 0,0 top left.</summary>
        public TobiiVector2 position;
    }

    public struct tobii_responsive_gaze_point_t
    {
        public long timestamp_us;
        public tobii_validity_t validity;
        public TobiiVector2 position;
    }

    public struct tobii_gaze_data_eye_t
    {
        public tobii_validity_t gaze_origin_validity;
        public TobiiVector3 gaze_origin_from_eye_tracker_mm_xyz;
        public tobii_validity_t eye_position_validity;
        public TobiiVector3 eye_position_in_track_box_normalized_xyz;
        public tobii_validity_t gaze_point_validity;
        public TobiiVector3 gaze_point_from_eye_tracker_mm_xyz;
        public TobiiVector2 gaze_point_on_display_normalized_xy;
        public tobii_validity_t eyeball_center_validity;
        public TobiiVector3 eyeball_center_from_eye_tracker_mm_xyz;
        public tobii_validity_t pupil_validity;
        public float pupil_diameter_mm;
    }

    public struct tobii_gaze_data_t
    {
        public long timestamp_tracker_us;
        public long timestamp_system_us;
        public tobii_gaze_data_eye_t left;
        public tobii_gaze_data_eye_t right;
    }

    public struct tobii_gaze_origin_t
    {
        public long timestamp_us;
        public tobii_validity_t left_validity;
        public TobiiVector3 left;
        public tobii_validity_t right_validity;
        public TobiiVector3 right;
    }

    public struct tobii_eye_position_normalized_t
    {
        public long timestamp_us;
        public tobii_validity_t left_validity;
        public TobiiVector3 left;
        public tobii_validity_t right_validity;
        public TobiiVector3 right;
    }

    public struct tobii_head_pose_t
    {
        public long timestamp_us;
        public tobii_validity_t position_validity;
        public TobiiVector3 position_xyz;
        public tobii_validity_t rotation_x_validity;
        public tobii_validity_t rotation_y_validity;
        public tobii_validity_t rotation_z_validity;
        /// <summary>Radians.</summary>
        public TobiiVector3 rotation_xyz;
    }

    public struct tobii_user_position_guide_t
    {
        public long timestamp_us;
        public tobii_validity_t left_position_validity;
        public TobiiVector3 left_position_normalized_xyz;
        public tobii_validity_t right_position_validity;
        public TobiiVector3 right_position_normalized_xyz;
    }

    public struct tobii_absolute_eye_openness_t
    {
        public long timestamp_us;
        public tobii_validity_t left_validity;
        /// <summary>Millimetres.</summary>
        public float left_eye_openness;
        public tobii_validity_t right_validity;
        public float right_eye_openness;
    }

    public struct tobii_primary_camera_image_t
    {
        public long timestamp_us;
        public int width;
        public int height;
        public IntPtr data;
    }

    /// <summary>A camera frame handed to a processor device (the webcam path).</summary>
    public struct tobii_image_frame_t
    {
        public int width;
        public int height;
        public IntPtr data;
    }

    public struct tobii_display_area_t
    {
        public TobiiVector3 top_left_mm_xyz;
        public TobiiVector3 top_right_mm_xyz;
        public TobiiVector3 bottom_left_mm_xyz;
    }

    public struct tobii_geometry_mounting_t
    {
        public int guides;
        public float width_mm;
        /// <summary>Tilt of the tracker relative to the display plane, degrees.</summary>
        public float angle_deg;
        /// <summary>Where the display's bottom edge meets the tracker (at the tracker's x = 0), in the tracker's coordinates.</summary>
        public TobiiVector3 external_offset_mm_xyz;
        /// <summary>Where the sensor is, in the tracker's coordinates.</summary>
        public TobiiVector3 internal_offset_mm_xyz;
    }

    public struct tobii_device_info_t
    {
        public string serial_number;
        public string model;
        public string generation;
        public string firmware_version;
        public string integration_id;
        public string hw_calibration_version;
        public string hw_calibration_date;
        public string lot_id;
        public string integration_type;
        public string runtime_build_version;
    }

    public delegate void tobii_gaze_point_callback_t(ref tobii_gaze_point_t gaze_point, IntPtr user_data);
    public delegate void tobii_gaze_callback_t(ref tobii_gaze_point_t gaze_point, IntPtr user_data);
    public delegate void tobii_responsive_gaze_point_callback_t(ref tobii_responsive_gaze_point_t gaze_point, IntPtr user_data);
    public delegate void tobii_gaze_data_callback_t(ref tobii_gaze_data_t gaze_data, IntPtr user_data);
    public delegate void tobii_gaze_origin_callback_t(ref tobii_gaze_origin_t gaze_origin, IntPtr user_data);
    public delegate void tobii_eye_position_normalized_callback_t(ref tobii_eye_position_normalized_t eye_position, IntPtr user_data);
    public delegate void tobii_head_pose_callback_t(ref tobii_head_pose_t head_pose, IntPtr user_data);
    public delegate void tobii_user_presence_callback_t(tobii_user_presence_status_t status, long timestamp_us, IntPtr user_data);
    public delegate void tobii_presence_callback_t(ref tobii_presence_t presence, IntPtr user_data);
    public delegate void tobii_user_position_guide_callback_t(ref tobii_user_position_guide_t user_position_guide, IntPtr user_data);
    public delegate void tobii_absolut_eye_openness_callback_t(ref tobii_absolute_eye_openness_t eye_openness, IntPtr user_data);
    public delegate void tobii_primary_camera_image_callback_t(ref tobii_primary_camera_image_t image, IntPtr user_data);
}
