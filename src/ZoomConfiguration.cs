using System;

[Serializable]
public class ZoomConfiguration
{
    /// <summary>
    /// The image path, relative to StreamingAssets.
    /// </summary>
    public string ImagePath;

    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}
