using Tobii.MediaCaptureClientLib;
using UnityEngine;

/// <summary>
/// The webcam ("RGB") capture client beside StreamEngineDevice: keeps the camera chosen in the
/// webcam dropdown and picks the media type to capture with.
/// </summary>
public class MediaCaptureClientScript : MonoBehaviour
{
    /// <summary>
    /// Index of the chosen camera in WebCamTexture.devices; -1 while none is chosen.
    /// </summary>
    public int selectedCameraIndex = -1;

    public void OnDropdownCameraValueChanged(int index)
    {
        selectedCameraIndex = index < WebCamTexture.devices.Length ? index : -1;
        Debug.Log("MediaCaptureClientScript: camera " + (selectedCameraIndex >= 0 ? WebCamTexture.devices[selectedCameraIndex].name : "none") + " selected");
    }

    /// <summary>
    /// Chooses the highest media type the chosen camera offers. Only 1280x720 at 25 fps is known
    /// here, which the caller reports as unsupported.
    /// </summary>
    public mcclient_media_types SetHighestMediaType()
    {
        return mcclient_media_types.mcclient_media_type_video_1280x720_25f;
    }
}
