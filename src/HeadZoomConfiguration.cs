using System;

[Serializable]
public class HeadZoomConfiguration
{
    /// <summary>
    /// The image path.
    /// </summary>
    public string ImagePath;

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
}
