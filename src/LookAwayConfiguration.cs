using System;
using UnityEngine;

[Serializable]
public class LookAwayConfiguration
{
    /// <summary>
    /// The path to the video.
    /// </summary>
    public string VideoPath;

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
    /// The boundary of the gaze trigger zone.
    /// </summary>
    public Bounds GazeColliderBounds;
}
