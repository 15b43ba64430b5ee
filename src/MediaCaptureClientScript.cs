using System;
using System.Collections.Concurrent;
using System.Linq;
using Tobii.MediaCaptureClientLib;
using Tobii.StreamEngine;
using UnityEngine;

/// <summary>
/// The webcam ("RGB") capture client beside StreamEngineDevice: lists the cameras in the webcam
/// dropdown after its first option (no camera), captures from the chosen one at its highest media
/// type and hands each frame to onFrameArrived on the main thread.
/// </summary>
public class MediaCaptureClientScript : MonoBehaviour
{
    public MediaCaptureEvent onFrameArrived;

    /// <summary>
    /// Index of the chosen camera in the media capture library's list; -1 while none is chosen.
    /// </summary>
    private int selectedCameraIndex = -1;
    private IntPtr capture = IntPtr.Zero;
    private readonly ConcurrentQueue<(tobii_image_frame_t frame, mcclient_frame_format_type format)> arrivedFrames = new ConcurrentQueue<(tobii_image_frame_t, mcclient_frame_format_type)>();

    private void Start()
    {
        GetComponent<StreamEngineDevice>().dropDownWebcamList.AddOptions(MediaCaptureClient.mcclient_list_cameras().ToList());
    }

    /// <summary>
    /// Keeps the camera of the dropdown's option (option 0 is none) and stops the running capture.
    /// </summary>
    public void OnDropdownCameraValueChanged(int index)
    {
        StopCapture();
        selectedCameraIndex = index - 1;
    }

    /// <summary>
    /// Starts capturing from the chosen camera at the highest media type it offers, and returns that type.
    /// </summary>
    public mcclient_media_types SetHighestMediaType()
    {
        mcclient_media_types mediaType = MediaCaptureClient.mcclient_get_media_types(selectedCameraIndex).Max();
        capture = MediaCaptureClient.mcclient_start_capture(selectedCameraIndex, mediaType, (frame, format) => arrivedFrames.Enqueue((frame, format)));
        return mediaType;
    }

    private void Update()
    {
        while (arrivedFrames.TryDequeue(out var arrived))
        {
            onFrameArrived.Invoke(arrived.frame, arrived.format);
        }
    }

    private void OnDestroy()
    {
        StopCapture();
    }

    private void StopCapture()
    {
        MediaCaptureClient.mcclient_stop_capture(capture);
        capture = IntPtr.Zero;
        arrivedFrames.Clear();
    }
}
