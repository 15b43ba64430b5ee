// Stand-in for the Stream Engine's processor-device calls (the webcam path): no processor exists here, so no such device.
using System;
using System.Collections.Generic;

namespace Tobii.StreamEngine
{
    /// <summary>Opens a device on a processor from TobiiProcessor.Interop.tobii_processor_create, which
    /// never yields one on this machine (no processor runtime, no webcam): every handle is refused.</summary>
    public static class ProcessorInterop
    {
        public static tobii_error_t tobii_device_create_with_processor_ex(IntPtr api, IntPtr processor, Interop.tobii_field_of_use_t field_of_use,
            string[] license_keys, List<tobii_license_validation_result_t> validation_results, out IntPtr device)
        {
            device = IntPtr.Zero;
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }
    }

    public static class WithProcessorInterop
    {
        /// <summary>Feeds a camera frame to a processor device; there is none, so the frame is refused.</summary>
        public static tobii_error_t tobii_process_frame(IntPtr device, tobii_image_frame_t frame) => tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
    }
}
