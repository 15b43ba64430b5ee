// Stand-in for the processor runtime of the webcam ("RGB") eye tracking: a processor is created for
// the camera parameters and logs its version line; a device is opened on it with
// Tobii.StreamEngine.ProcessorInterop.
using System;
using System.Collections.Generic;
using System.Threading;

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

        const string Version = "1.0.0";
        static readonly HashSet<IntPtr> processors = new HashSet<IntPtr>();
        static long lastHandle;

        /// <summary>Creates a processor for a camera with this field of view and aspect ratio and logs its
        /// version; IntPtr.Zero (logged as an error) when a parameter is not positive.</summary>
        public static IntPtr tobii_processor_create(tobii_processor_log_t log, string path, string config, tobii_camera_parameters_t camera_parameters)
        {
            void Log(tobii_processor_log_level_t level, string text) => log?.log_func?.Invoke(log.log_context, level, text);
            if (!(camera_parameters.fov > 0) || !(camera_parameters.w_aspect_ratio > 0) || !(camera_parameters.h_aspect_ratio > 0))
            {
                Log(tobii_processor_log_level_t.TOBII_PROCESSOR_LOG_LEVEL_ERROR, "processor not created: camera parameters must be positive");
                return IntPtr.Zero;
            }
            IntPtr processor = new IntPtr(Interlocked.Increment(ref lastHandle));
            lock (processors) processors.Add(processor);
            Log(tobii_processor_log_level_t.TOBII_PROCESSOR_LOG_LEVEL_INFO,
                $"processor version: {Version}, camera fov {camera_parameters.fov}, aspect {camera_parameters.w_aspect_ratio}:{camera_parameters.h_aspect_ratio}");
            return processor;
        }

        public static void tobii_processor_destroy(IntPtr processor)
        {
            lock (processors) processors.Remove(processor);
        }

        internal static bool IsProcessor(IntPtr processor)
        {
            lock (processors) return processors.Contains(processor);
        }
    }
}
