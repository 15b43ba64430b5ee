/*
 * Serializable reading assessment settings; the three floats are in seconds, pixels and hertz, as
 * their UI labels show.
 */
using System;

[Serializable]
public class ReadingAssessmentConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;

    public string InformationScreenText;

    public float RecordBufferLengthInSeconds;
    public float FixationRadiusInPixels;
    public float GazePointRecordFrequency;
}
