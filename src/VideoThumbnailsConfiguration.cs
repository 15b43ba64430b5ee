using System;

[Serializable]
public class VideoThumbnailsConfiguration
{
    /// <summary>
    /// The folder of videos, relative to StreamingAssets.
    /// </summary>
    public string ImageFolderPath;

    public string InformationScreenTitle;
    public string InformationScreenText;
}
