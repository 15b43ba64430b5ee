// Stand-in for the media capture client library (webcam capture): one simulated webcam on this
// machine, which delivers plain grey NV12 frames at its rate on a capture thread until stopped.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Tobii.StreamEngine;

namespace Tobii.MediaCaptureClientLib
{
    /// <summary>Media types from lowest to highest: size and frame rate are read from the name.</summary>
    public enum mcclient_media_types { mcclient_media_type_video_1280x720_25f, mcclient_media_type_video_1280x720_30f }

    public enum mcclient_frame_format_type { MF_D16, MF_NV12, MF_YUY2, MF_H264RAW, MF_I420 }

    public delegate void mcclient_frame_callback_t(tobii_image_frame_t frame, mcclient_frame_format_type format);

    public static class MediaCaptureClient
    {
        const string SimulatedWebcamName = "Simulated webcam";

        const byte Grey = 128;
        static readonly Dictionary<IntPtr, (Thread thread, ManualResetEventSlim stop, IntPtr buffer)> captures = new Dictionary<IntPtr, (Thread, ManualResetEventSlim, IntPtr)>();
        static long lastHandle;

        public static string[] mcclient_list_cameras() => new[] { SimulatedWebcamName };

        /// <summary>The media types the camera at this index offers; none for an unknown index.</summary>
        public static mcclient_media_types[] mcclient_get_media_types(int camera) =>
            camera == 0 ? Enum.GetValues<mcclient_media_types>() : Array.Empty<mcclient_media_types>();

        /// <summary>Starts capturing: each frame goes to the callback on the capture thread. IntPtr.Zero for an unknown camera or type.</summary>
        public static IntPtr mcclient_start_capture(int camera, mcclient_media_types mediaType, mcclient_frame_callback_t callback)
        {
            if (Array.IndexOf(mcclient_get_media_types(camera), mediaType) < 0 || callback == null) return IntPtr.Zero;
            // "mcclient_media_type_video_1280x720_30f": the size, then the frame rate.
            string[] parts = mediaType.ToString().Split('_');
            string[] size = parts[^2].Split('x');
            var frame = new tobii_image_frame_t { width = int.Parse(size[0]), height = int.Parse(size[1]) };
            int bytes = frame.width * frame.height * 3 / 2;
            frame.data = Marshal.AllocHGlobal(bytes);
            // NV12: a luma plane, then the chroma pairs at half resolution; all mid grey.
            byte[] content = new byte[bytes];
            Array.Fill(content, Grey);
            Marshal.Copy(content, 0, frame.data, bytes);
            var interval = TimeSpan.FromSeconds(1.0 / int.Parse(parts[^1].TrimEnd('f')));
            var stop = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                while (!stop.Wait(interval)) callback(frame, mcclient_frame_format_type.MF_NV12);
            }) { IsBackground = true, Name = "capture " + SimulatedWebcamName };
            IntPtr handle = new IntPtr(Interlocked.Increment(ref lastHandle));
            lock (captures) captures[handle] = (thread, stop, frame.data);
            thread.Start();
            return handle;
        }

        /// <summary>Stops a capture: no frame is delivered after this returns.</summary>
        public static void mcclient_stop_capture(IntPtr capture)
        {
            (Thread thread, ManualResetEventSlim stop, IntPtr buffer) running;
            lock (captures)
            {
                if (!captures.Remove(capture, out running)) return;
            }
            running.stop.Set();
            running.thread.Join();
            Marshal.FreeHGlobal(running.buffer);
        }
    }
}
