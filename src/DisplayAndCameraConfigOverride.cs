/// <summary>
/// These classes define the structures for overriding display and camera configuration settings.
/// They are used to parse and manage overrides from a display and camera config override JSON file,
/// allowing customization of display dimensions, corner positions, and camera parameters.
/// </summary>

[System.Serializable]
public class DeviceOverridesData
{
    public DisplayOverride display;
    public CameraOverride camera;
    public DisplayCornersOverride display_corners;
}

[System.Serializable]
public class DisplayOverride
{
    public bool enabled;
    public float width_mm;
    public float height_mm;
}

[System.Serializable]
public class CameraOverride
{
    public CameraPromptSelectionOverride prompt_selection;
    public CameraIndexOverride camera_index;
    public CameraFovOverride fov;
    public CameraAspectRatioOverride aspect_ratio;
}

[System.Serializable]
public class CameraPromptSelectionOverride
{
    public bool enabled = false;
}

[System.Serializable]
public class CameraIndexOverride 
{
    public bool enabled = false;
    public int index = 0;
}

[System.Serializable]
public class CameraFovOverride
{
    public bool enabled = false;
    public float diagonal_degrees = 78f;
}

[System.Serializable]
public class CameraAspectRatioOverride
{
    public bool enabled = false;
    public float width = 1920f;
    public float height = 1080f;
}

[System.Serializable]
public class DisplayCornersOverride
{
    public bool enabled;
    public CornerPosition top_left;
    public CornerPosition top_right;
    public CornerPosition bottom_left;
}

[System.Serializable]
public class CornerPosition
{
    public float x_mm;
    public float y_mm;
    public float z_mm;
}

/// <summary>
/// The schema of StreamingAssets/display_and_camera_config_override.json: the camera's field of view
/// and aspect ratio, and the display's corners in mm in the tracker's coordinate system.
/// </summary>
[System.Serializable]
public class DisplayAndCameraConfigOverride
{
    public float camera_fov;
    public float camera_aspect_ratio_width;
    public float camera_aspect_ratio_height;
    public CornerXYZ top_left_mm_xyz;
    public CornerXYZ top_right_mm_xyz;
    public CornerXYZ bottom_left_mm_xyz;

    /// <summary>
    /// Starts from the detected values: the Nexus webcam settings and a camera at the top centre of
    /// the display, or a 40 degree 1:1 camera at the bottom centre, on a display of the detected size.
    /// </summary>
    public DisplayAndCameraConfigOverride(bool isNexus)
    {
        ConfigConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration;
        camera_fov = isNexus ? config.NexusWebCamFov : 40f;
        string[] ratio = isNexus ? config.NexusWebCamAspectRatio.Split(':') : new[] { "1", "1" };
        camera_aspect_ratio_width = float.Parse(ratio[0], System.Globalization.CultureInfo.InvariantCulture);
        camera_aspect_ratio_height = float.Parse(ratio[1], System.Globalization.CultureInfo.InvariantCulture);

        UnityEngine.Vector2 sizeMm = Singleton<StreamEngineDevice>.Instance.GetDisplaySizeInCMFromDPI() * 10f;
        float top = isNexus ? 0f : sizeMm.y;
        top_left_mm_xyz = new CornerXYZ(-sizeMm.x / 2f, top, 0f);
        top_right_mm_xyz = new CornerXYZ(sizeMm.x / 2f, top, 0f);
        bottom_left_mm_xyz = new CornerXYZ(-sizeMm.x / 2f, top - sizeMm.y, 0f);
    }
}

/// <summary>
/// A point in mm (x to the right, y up, z towards the user).
/// </summary>
[System.Serializable]
public class CornerXYZ
{
    public float x;
    public float y;
    public float z;

    public CornerXYZ(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public UnityEngine.Vector3 ToUnityVector3()
    {
        return new UnityEngine.Vector3(x, y, z);
    }
}
