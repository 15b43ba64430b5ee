using System;

[Serializable]
public class YourImageConfiguration
{
    /// <summary>
    /// The folder of images, relative to StreamingAssets.
    /// </summary>
    public string ImageFolderPath;

    /// <summary>
    /// Seconds before the next image is shown.
    /// </summary>
    public float ProgressDelay;

    /// <summary>
    /// Whether the images start over after the last one.
    /// </summary>
    public bool Loop;

    public bool ShowTobiiLogo;
    public string InformationScreenTitle;
    public string InformationScreenText;
}
