/*
 * Serializable holder for the gaze analytics settings: the image folder relative to
 * StreamingAssets, the information screen text and duration, and the recording and overlay
 * parameters.
 */
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GazeAnalyticsConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public int RecordBufferLengthInSeconds;
    public float FixationRadiusInPixels;
    public float GazePointRecordFrequency;
    public float HeatMapHeat;
}
