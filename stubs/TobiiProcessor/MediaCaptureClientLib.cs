// Stand-in for the Tobii Media Capture client library's types (webcam capture): no webcam here, nothing is captured.
namespace Tobii.MediaCaptureClientLib
{
    public enum mcclient_media_types { mcclient_media_type_video_1280x720_25f }

    public enum mcclient_frame_format_type { MF_D16, MF_NV12, MF_YUY2, MF_H264RAW, MF_I420 }
}
