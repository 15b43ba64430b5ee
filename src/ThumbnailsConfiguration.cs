using System;

[Serializable]
public class ThumbnailsConfiguration
{
    /// <summary>
    /// The folder of images, relative to StreamingAssets.
    /// </summary>
    public string ImageFolderPath;

    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}
