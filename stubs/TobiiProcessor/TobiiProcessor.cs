// Stand-in for the Tobii processor runtime (webcam eye tracking): not on this machine, so no processor is created.
using System;

namespace TobiiProcessor
{
    public static class Interop
    {
        public enum tobii_processor_log_level_t
        {
            TOBII_PROCESSOR_LOG_LEVEL_ERROR,
            TOBII_PROCESSOR_LOG_LEVEL_WARN,
            TOBII_PROCESSOR_LOG_LEVEL_INFO,
            TOBII_PROCESSOR_LOG_LEVEL_DEBUG,
            TOBII_PROCESSOR_LOG_LEVEL_TRACE,
        }

        public delegate void tobii_processor_log_func_t(IntPtr log_context, tobii_processor_log_level_t level, string text);

        public class tobii_processor_log_t
        {
            public IntPtr log_context;
            public tobii_processor_log_func_t log_func;
        }

        public struct tobii_camera_parameters_t
        {
            /// <summary>Diagonal field of view, degrees.</summary>
            public float fov;
            public float w_aspect_ratio;
            public float h_aspect_ratio;
        }

        /// <summary>Reports through the log that there is no processor runtime and returns IntPtr.Zero, as a failed create does.</summary>
        public static IntPtr tobii_processor_create(tobii_processor_log_t log, string path, string config, tobii_camera_parameters_t camera_parameters)
        {
            log?.log_func?.Invoke(log.log_context, tobii_processor_log_level_t.TOBII_PROCESSOR_LOG_LEVEL_ERROR,
                $"processor not created: no processor runtime or camera on this machine (fov {camera_parameters.fov}, aspect {camera_parameters.w_aspect_ratio}:{camera_parameters.h_aspect_ratio})");
            return IntPtr.Zero;
        }

        public static void tobii_processor_destroy(IntPtr processor) { }
    }
}
