using System;

[Serializable]
public class MultipleMonitorsConfiguration
{
    /// <summary>
    /// The image folder path.
    /// </summary>
    public string ImageFolderPath;

    /// <summary>
    /// The title to display on the information screen.
    /// </summary>
    public string InformationScreenTitle;

    /// <summary>
    /// The message to display on the information screen.
    /// </summary>
    public string InformationScreenText;

    /// <summary>
    /// The duration of the information screen.
    /// </summary>
    public float InformationScreenDuration;

    /// <summary>
    /// If true, show a mouse pointer at the gaze point.
    /// </summary>
    public bool ShowMousePointerAtGazePoint;
}
