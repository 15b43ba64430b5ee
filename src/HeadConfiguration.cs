using System;

[Serializable]
public class HeadConfiguration
{
    /// <summary>
    /// The path of the image folder.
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
    /// If true, use TGI.
    /// </summary>
    public bool UseTGI;

    /// <summary>
    /// If true, include analytics.
    /// </summary>
    public bool IncludeAnalytics;

    /// <summary>
    /// If true, show gaze bubble by default.
    /// </summary>
    public bool DefaultGazeBubbleState;

    /// <summary>
    /// The record buffer length in seconds.
    /// </summary>
    public int RecordBufferLengthInSeconds;

    /// <summary>
    /// The fixation radius in pixels.
    /// </summary>
    public float FixationRadiusInPixels;

    /// <summary>
    /// The gaze-point record frequency in Hz.
    /// </summary>
    public float GazePointRecordFrequency;

    /// <summary>
    /// The heat map heat.
    /// </summary>
    public float HeatMapHeat;
}
