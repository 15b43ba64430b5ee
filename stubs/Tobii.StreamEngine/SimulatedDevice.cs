// Stand-in for the eye tracker behind the Stream Engine API: one simulated device, no hardware.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Tobii.StreamEngine
{
    /// <summary>
    /// One open device handle on the simulated tracker: its subscriptions and settings. Each
    /// ProcessCallbacks turns the current <see cref="SimulatedVisitor"/> into one sample per stream.
    /// </summary>
    internal sealed class SimulatedDevice
    {
        internal const string Url = "tobii-prp://simulated-tracker";

        internal const float EyeOffsetMm = 32f, EyeballRadiusMm = 12f, FullyOpenMm = 13f, ShutBelow = 0.1f;
        // Track box: x -250..250, y -200..200, z 450..850 mm.
        const float BoxHalfWidth = 250f, BoxHalfHeight = 200f, BoxNear = 450f, BoxDepth = 400f;

        static readonly object Gate = new object();
        static readonly Dictionary<IntPtr, tobii_custom_log_t> Apis = new Dictionary<IntPtr, tobii_custom_log_t>();
        static readonly Dictionary<IntPtr, SimulatedDevice> Devices = new Dictionary<IntPtr, SimulatedDevice>();
        static long lastHandle = 0x10000;

        /// <summary>Tracker tilted 20 degrees up towards the visitor, the display's bottom edge 12 mm above its origin.</summary>
        internal static readonly tobii_geometry_mounting_t Mounting = new tobii_geometry_mounting_t
        {
            guides = 1,
            width_mm = 285f,
            angle_deg = 20f,
            external_offset_mm_xyz = new TobiiVector3 { x = 0f, y = 12f, z = 0f },
        };

        readonly Dictionary<Type, (Delegate callback, IntPtr userData)> subscriptions = new Dictionary<Type, (Delegate, IntPtr)>();
        /// <summary>Starts as a 24" 16:9 monitor (531 x 299 mm) centred over the tracker.</summary>
        internal tobii_display_area_t DisplayArea = CalculateDisplayArea(531.4f, 298.9f, 0f, Mounting);
        internal tobii_enabled_eye_t EnabledEye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH;
        internal string Name = "Simulated tracker";
        bool connected = true;

        /// <summary>
        /// Handles are values of a counter stepped by 0x10 and kept only as dictionary keys, not
        /// addresses of native memory as in the real API, so nothing can be read through them.
        /// </summary>
        static IntPtr NewHandle() => new IntPtr(Interlocked.Add(ref lastHandle, 0x10));

        internal static IntPtr CreateApi(tobii_custom_log_t log)
        {
            lock (Gate) { var api = NewHandle(); Apis[api] = log; return api; }
        }

        internal static bool DestroyApi(IntPtr api) { lock (Gate) return Apis.Remove(api); }

        internal static bool IsApi(IntPtr api) { lock (Gate) return Apis.ContainsKey(api); }

        internal static SimulatedDevice Find(IntPtr device)
        {
            lock (Gate) return Devices.TryGetValue(device, out var d) ? d : null;
        }

        internal static List<string> ListedUrls() => SimulatedVisitor.DeviceListed ? new List<string> { Url } : new List<string>();

        internal static tobii_error_t Create(IntPtr api, string url, string[] licenseKeys,
            List<tobii_license_validation_result_t> validationResults, out IntPtr device)
        {
            device = IntPtr.Zero;
            lock (Gate)
            {
                if (!Apis.TryGetValue(api, out var log) || url == null) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
                if (url != Url || !SimulatedVisitor.DeviceListed)
                {
                    Log(log, tobii_log_level_t.TOBII_LOG_LEVEL_ERROR, "Failed to connect to " + url);
                    return tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
                }
                // No licence is issued for the simulated model, so each key is refused; as with the
                // real API the device still opens, with the features that need no licence.
                foreach (var _ in licenseKeys ?? Array.Empty<string>())
                {
                    validationResults?.Add(tobii_license_validation_result_t.TOBII_LICENSE_VALIDATION_RESULT_INVALID_MODEL);
                    Log(log, tobii_log_level_t.TOBII_LOG_LEVEL_WARN, "License key not valid for this device model");
                }
                device = NewHandle();
                Devices[device] = new SimulatedDevice();
                return tobii_error_t.TOBII_ERROR_NO_ERROR;
            }
        }

        static void Log(tobii_custom_log_t log, tobii_log_level_t level, string text) => log?.log_func?.Invoke(log.log_context, level, text);

        internal static tobii_error_t Destroy(IntPtr device)
        {
            lock (Gate) return Devices.Remove(device) ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        /// <summary>One subscription per stream, as in the real API; the stream is told by the callback's type.</summary>
        internal tobii_error_t Subscribe(Delegate callback, IntPtr userData)
        {
            if (callback == null) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
            lock (this)
            {
                if (subscriptions.ContainsKey(callback.GetType())) return tobii_error_t.TOBII_ERROR_ALREADY_SUBSCRIBED;
                subscriptions[callback.GetType()] = (callback, userData);
                return tobii_error_t.TOBII_ERROR_NO_ERROR;
            }
        }

        internal tobii_error_t Unsubscribe<T>() where T : Delegate
        {
            lock (this) return subscriptions.Remove(typeof(T)) ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_NOT_SUBSCRIBED;
        }

        internal tobii_error_t Reconnect()
        {
            lock (this)
            {
                connected = SimulatedVisitor.DeviceListed;
                return connected ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
            }
        }

        internal tobii_error_t TimeSync()
        {
            // Only reports the connection state: no offset between tracker and system clocks is
            // measured or applied here, unlike a real time synchronisation.
            lock (this) return connected ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
        }

        /// <summary>Calls each subscribed callback once with the visitor's current state.</summary>
        internal tobii_error_t ProcessCallbacks()
        {
            (Delegate callback, IntPtr userData)[] subscribed;
            tobii_display_area_t area;
            tobii_enabled_eye_t enabledEye;
            lock (this)
            {
                if (!SimulatedVisitor.DeviceListed) connected = false;
                if (!connected) return tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
                subscribed = subscriptions.Values.ToArray();
                area = DisplayArea;
                enabledEye = EnabledEye;
            }
            // Each call delivers exactly one sample per subscribed stream, all built from the
            // visitor's state at that moment and stamped with the same time t; the real
            // tobii_device_process_callbacks hands over whatever samples have queued since the
            // previous call, which may be several per stream or none, each with its own timestamp.
            if (subscribed.Length > 0) Deliver(subscribed, area, enabledEye);
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        static void Deliver((Delegate callback, IntPtr userData)[] subscribed, tobii_display_area_t area, tobii_enabled_eye_t enabledEye)
        {
            // The samples run on the engine's clock (real time in the player, faster in the tests),
            // counted on from the system clock at the engine's start.
            long t = SimulatedVisitor.SystemClockAtStartUs + (long)(UnityEngine.Time.realtimeSinceStartup * 1_000_000.0);
            bool present = SimulatedVisitor.Present;
            var gaze = new TobiiVector2 { x = SimulatedVisitor.GazeX, y = SimulatedVisitor.GazeY };
            var gazeMm = PointOnDisplay(area, gaze.x, gaze.y);
            var left = Eye(-EyeOffsetMm, SimulatedVisitor.LeftEyeOpenness, enabledEye != tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT, gaze, gazeMm);
            var right = Eye(EyeOffsetMm, SimulatedVisitor.RightEyeOpenness, enabledEye != tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT, gaze, gazeMm);
            bool gazeValid = left.gaze_point_validity == Valid || right.gaze_point_validity == Valid;
            var gazePosition = gazeValid ? gaze : default;
            var head = V(SimulatedVisitor.HeadX, SimulatedVisitor.HeadY, SimulatedVisitor.HeadZ);
            var rotation = V(SimulatedVisitor.HeadRotX, SimulatedVisitor.HeadRotY, SimulatedVisitor.HeadRotZ);

            foreach (var (callback, userData) in subscribed)
            {
                switch (callback)
                {
                    case tobii_gaze_point_callback_t f:
                        var gazePoint = new tobii_gaze_point_t { timestamp_us = t, validity = Validity(gazeValid), position = gazePosition };
                        f(ref gazePoint, userData);
                        break;
                    case tobii_gaze_callback_t f:
                        var rgbGaze = new tobii_gaze_point_t { timestamp_us = t, validity = Validity(gazeValid), position = gazePosition };
                        f(ref rgbGaze, userData);
                        break;
                    case tobii_responsive_gaze_point_callback_t f:
                        var responsive = new tobii_responsive_gaze_point_t { timestamp_us = t, validity = Validity(gazeValid), position = gazePosition };
                        f(ref responsive, userData);
                        break;
                    case tobii_gaze_data_callback_t f:
                        // Both timestamps get the same value here, whereas a real device fills
                        // timestamp_tracker_us from its own clock and timestamp_system_us from the
                        // host's.
                        var gazeData = new tobii_gaze_data_t { timestamp_tracker_us = t, timestamp_system_us = t, left = left, right = right };
                        f(ref gazeData, userData);
                        break;
                    case tobii_gaze_origin_callback_t f:
                        var origin = new tobii_gaze_origin_t
                        {
                            timestamp_us = t,
                            left_validity = left.gaze_origin_validity, left = left.gaze_origin_from_eye_tracker_mm_xyz,
                            right_validity = right.gaze_origin_validity, right = right.gaze_origin_from_eye_tracker_mm_xyz,
                        };
                        f(ref origin, userData);
                        break;
                    case tobii_eye_position_normalized_callback_t f:
                        var position = new tobii_eye_position_normalized_t
                        {
                            timestamp_us = t,
                            left_validity = left.eye_position_validity, left = left.eye_position_in_track_box_normalized_xyz,
                            right_validity = right.eye_position_validity, right = right.eye_position_in_track_box_normalized_xyz,
                        };
                        f(ref position, userData);
                        break;
                    case tobii_user_position_guide_callback_t f:
                        var guide = new tobii_user_position_guide_t
                        {
                            timestamp_us = t,
                            left_position_validity = left.eye_position_validity, left_position_normalized_xyz = left.eye_position_in_track_box_normalized_xyz,
                            right_position_validity = right.eye_position_validity, right_position_normalized_xyz = right.eye_position_in_track_box_normalized_xyz,
                        };
                        f(ref guide, userData);
                        break;
                    case tobii_head_pose_callback_t f:
                        var v = Validity(present);
                        var pose = new tobii_head_pose_t
                        {
                            timestamp_us = t,
                            position_validity = v, position_xyz = present ? head : default,
                            rotation_x_validity = v, rotation_y_validity = v, rotation_z_validity = v,
                            rotation_xyz = present ? rotation : default,
                        };
                        f(ref pose, userData);
                        break;
                    case tobii_user_presence_callback_t f:
                        f(present ? tobii_user_presence_status_t.TOBII_USER_PRESENCE_STATUS_PRESENT : tobii_user_presence_status_t.TOBII_USER_PRESENCE_STATUS_AWAY, t, userData);
                        break;
                    case tobii_absolut_eye_openness_callback_t f:
                        var openness = new tobii_absolute_eye_openness_t
                        {
                            timestamp_us = t,
                            left_validity = Validity(present), left_eye_openness = present ? Math.Clamp(SimulatedVisitor.LeftEyeOpenness, 0f, 1f) * FullyOpenMm : 0f,
                            right_validity = Validity(present), right_eye_openness = present ? Math.Clamp(SimulatedVisitor.RightEyeOpenness, 0f, 1f) * FullyOpenMm : 0f,
                        };
                        f(ref openness, userData);
                        break;
                }
            }
        }

        /// <summary>One eye, dx mm beside the head centre. A shut eye (or nobody there) gives no data;
        /// an eye that is not enabled gives no gaze point.</summary>
        static tobii_gaze_data_eye_t Eye(float dx, float openness, bool enabled, TobiiVector2 gaze, TobiiVector3 gazeMm)
        {
            var e = new tobii_gaze_data_eye_t();
            if (!SimulatedVisitor.Present || openness < ShutBelow) return e;
            var origin = V(SimulatedVisitor.HeadX + dx, SimulatedVisitor.HeadY, SimulatedVisitor.HeadZ);
            e.gaze_origin_validity = e.eye_position_validity = e.eyeball_center_validity = e.pupil_validity = Valid;
            e.gaze_origin_from_eye_tracker_mm_xyz = origin;
            e.eye_position_in_track_box_normalized_xyz = V(
                (origin.x + BoxHalfWidth) / (2 * BoxHalfWidth),
                (BoxHalfHeight - origin.y) / (2 * BoxHalfHeight),
                (origin.z - BoxNear) / BoxDepth);
            // The eyeball's centre lies one eyeball radius behind the pupil, away from the gaze point.
            var back = V(origin.x - gazeMm.x, origin.y - gazeMm.y, origin.z - gazeMm.z);
            float length = MathF.Sqrt(back.x * back.x + back.y * back.y + back.z * back.z);
            float k = length > 0 ? EyeballRadiusMm / length : 0;
            e.eyeball_center_from_eye_tracker_mm_xyz = V(origin.x + back.x * k, origin.y + back.y * k, origin.z + back.z * k);
            e.pupil_diameter_mm = SimulatedVisitor.PupilDiameter;
            if (enabled)
            {
                e.gaze_point_validity = Valid;
                e.gaze_point_from_eye_tracker_mm_xyz = gazeMm;
                e.gaze_point_on_display_normalized_xy = gaze;
            }
            return e;
        }

        /// <summary>The point at (u, v) of the display area, 0,0 its top left corner, 1,1 its bottom right.</summary>
        static TobiiVector3 PointOnDisplay(tobii_display_area_t a, float u, float v)
        {
            TobiiVector3 tl = a.top_left_mm_xyz, tr = a.top_right_mm_xyz, bl = a.bottom_left_mm_xyz;
            return V(tl.x + u * (tr.x - tl.x) + v * (bl.x - tl.x),
                     tl.y + u * (tr.y - tl.y) + v * (bl.y - tl.y),
                     tl.z + u * (tr.z - tl.z) + v * (bl.z - tl.z));
        }

        /// <summary>
        /// The display standing on the tracker: its bottom edge passes through the mounting's external
        /// offset, its centre offsetX mm to the right of the tracker. The tracker is tilted up towards
        /// the visitor by angle_deg, so in its coordinates the display rises along (0, cos a, sin a).
        /// </summary>
        internal static tobii_display_area_t CalculateDisplayArea(float width, float height, float offsetX, tobii_geometry_mounting_t mounting)
        {
            double a = mounting.angle_deg * Math.PI / 180.0;
            float upY = (float)Math.Cos(a) * height, upZ = (float)Math.Sin(a) * height;
            var o = mounting.external_offset_mm_xyz;
            float left = o.x + offsetX - width / 2, right = o.x + offsetX + width / 2;
            return new tobii_display_area_t
            {
                top_left_mm_xyz = V(left, o.y + upY, o.z + upZ),
                top_right_mm_xyz = V(right, o.y + upY, o.z + upZ),
                bottom_left_mm_xyz = V(left, o.y, o.z),
            };
        }

        /// <summary>A display area needs two edges of some length with finite corners.</summary>
        internal static bool IsUsable(tobii_display_area_t a)
        {
            TobiiVector3 tl = a.top_left_mm_xyz, tr = a.top_right_mm_xyz, bl = a.bottom_left_mm_xyz;
            float[] all = { tl.x, tl.y, tl.z, tr.x, tr.y, tr.z, bl.x, bl.y, bl.z };
            if (all.Any(c => !float.IsFinite(c))) return false;
            float w = MathF.Sqrt((tr.x - tl.x) * (tr.x - tl.x) + (tr.y - tl.y) * (tr.y - tl.y) + (tr.z - tl.z) * (tr.z - tl.z));
            float h = MathF.Sqrt((bl.x - tl.x) * (bl.x - tl.x) + (bl.y - tl.y) * (bl.y - tl.y) + (bl.z - tl.z) * (bl.z - tl.z));
            return w >= 1f && h >= 1f;
        }

        const tobii_validity_t Valid = tobii_validity_t.TOBII_VALIDITY_VALID;
        static tobii_validity_t Validity(bool valid) => valid ? Valid : tobii_validity_t.TOBII_VALIDITY_INVALID;
        static TobiiVector3 V(float x, float y, float z) => new TobiiVector3 { x = x, y = y, z = z };
    }
}
