// Stand-in for the Stream Engine's processor-device calls (the webcam path): a simulated device on a
// processor from TobiiProcessor.Interop.tobii_processor_create, fed with the webcam's frames.
using System;
using System.Collections.Generic;

namespace Tobii.StreamEngine
{
    public static class ProcessorInterop
    {
        /// <summary>Opens a device on a live processor; licence keys are refused as by tobii_device_create_ex.</summary>
        public static tobii_error_t tobii_device_create_with_processor_ex(IntPtr api, IntPtr processor, Interop.tobii_field_of_use_t field_of_use,
            string[] license_keys, List<tobii_license_validation_result_t> validation_results, out IntPtr device)
        {
            device = IntPtr.Zero;
            if (!TobiiProcessor.Interop.IsProcessor(processor)) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
            return SimulatedDevice.Create(api, null, license_keys, validation_results, out device, onProcessor: true);
        }
    }

    public static class WithProcessorInterop
    {
        /// <summary>Processes a camera frame on a device on a processor: the next process_callbacks reports one sample per frame processed.</summary>
        public static tobii_error_t tobii_process_frame(IntPtr device, tobii_image_frame_t frame)
            => SimulatedDevice.Find(device)?.ProcessFrame(frame) ?? tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
    }
}
