using System;

[Serializable]
public class IntroConfiguration
{
    /// <summary>
    /// The image folder path.
    /// </summary>
    public string ImageFolderPath;

    /// <summary>
    /// The amount of hold time required to progress.
    /// </summary>
    public float ProgressDelay;

    /// <summary>
    /// Determines if the video loops after completion.
    /// </summary>
    public bool Loop;

    /// <summary>
    /// If true, use one-point calibration.
    /// </summary>
    public bool OnePointCalibration;

    /// <summary>
    /// The scene heading text.
    /// </summary>
    public string SceneHeadingText;

    /// <summary>
    /// The scene subheading text.
    /// </summary>
    public string SceneSubHeadingText;

    /// <summary>
    /// If true, show Tobii logo.
    /// </summary>
    public bool ShowTobiiLogo;

    /// <summary>
    /// If true, dim background.
    /// </summary>
    public bool DimBackground;

    /// <summary>
    /// If true, show gaze bubble by default.
    /// </summary>
    public bool DefaultGazeBubbleState;

    /// <summary>
    /// Video background theme name.
    /// </summary>
    public string Theme;

    /// <summary>
    /// If true, users need to gaze at the start button for it to be active.
    /// </summary>
    public bool GazeResponsiveStartBtn;
}
