/*
 * Per-demo settings: image folder relative to streaming assets, info-screen title, text, seconds.
 */
using System;

[Serializable]
public class SpeakAtGazeConfiguration
{
    public string ImageFolderPath;

    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;

}
