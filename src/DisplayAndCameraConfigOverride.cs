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
